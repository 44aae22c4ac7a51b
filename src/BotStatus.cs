using System;
using System.Collections.Generic;
using JarvisCompanion.Core;
using UnityEngine;

namespace JarvisCompanion;

/// Tudo que diz respeito ao bot como personagem: stamina, comidas, habilidades,
/// vida, peso, fome, fogueira, cair e levantar. Não mexe com posição, ataque
/// nem líder — isso é o CompanionAI.
public class BotStatus : MonoBehaviour
{
    private BotBody _corpo;
    private Humanoid _h;

    // ===== Stamina, comida e habilidades =====
    public readonly StaminaBot Stamina = new StaminaBot();
    public ComidasBot Comidas = new ComidasBot();
    public HabilidadesBot Habilidades = new HabilidadesBot();

    /// <summary>
    /// Starts at -1 so the first AtualizarMaximos always differs by more than 0.01 and pushes the
    /// max health into the Humanoid.
    /// </summary>
    private float _ultimaVidaMax = -1f;
    private float _regenTimer;
    private float _descansadoMultStamina = 1f;
    private float _descansadoMultVida = 1f;
    private float _descansadoRestante;
    private string _descansadoNome = ""; // nome do descansado, para localizar (idioma do jogador)
    private Sprite _descansadoIcone;

    private static readonly Color Branco = new Color(0.95f, 0.92f, 0.85f, 1f);
    private static readonly Color Cinza = new Color(0.6f, 0.6f, 0.6f, 1f);
    private static readonly Color Vermelho = new Color(1f, 0.38f, 0.38f, 1f);

    /// <summary>Quando recebeu o último dano.</summary>
    public float ApanhouEm { get; private set; } = -999f;

    /// <summary>Último marco de durabilidade já falado. Grava em item.m_customData só a
    /// faixa que ainda não falou.</summary>
    public const string ChaveAvisoDurabilidade = "JarvisCompanion.avisoDurabilidade";

    /// <summary>O item quebrou: durabilidade zerou e o jogo não desequipa sozinho.
    /// Tirado do equipamento e da mão e guardado na mochila.</summary>
    public const string ChaveQuebrado = "JarvisCompanion.quebrado";

    private readonly AvisoComida _avisoComida = new AvisoComida();
    private readonly Queue<string> _falasAviso = new Queue<string>();
    private float _proximaChecagem;
    private float _proximoAvisoFome;
    private float _proximaFalaAviso;
    private float _pediuConsertoEm = -999f;

    /// <summary>Peso que o bot aguenta carregar, calculado igualzinho ao do
    /// jogador.</summary>
    public float PesoMax { get; private set; } = 300f;
    private bool _mochilaCheia;
    private bool _avisouTravado;

    // ===== Fogueira =====
    private float _ultimoFogo = -99f;

    // ===== Estado =====
    public bool Ativo { get; private set; }
    public bool Pesado { get; private set; }
    public float Peso { get; private set; }
    public bool TravadoDePeso => Ativo && Pesado && !Stamina.Tem();

    private void Awake()
    {
        _corpo = GetComponent<BotBody>();
        _h = GetComponent<Humanoid>();
        if (_h) _h.m_onDamaged += AoApanhar;
    }

    private void OnDestroy()
    {
        if (_h) _h.m_onDamaged -= AoApanhar;
    }

    private void AoApanhar(float dano, Character quem)
    {
        // Only positive damage marks a recent hit.
        if (dano > 0f) ApanhouEm = Time.time;
    }

    // ===== Salvar e carregar =====

    public void Carregar(BotState estado)
    {
        Comidas = ComidasBot.DeTexto(estado.Comidas, BuscarComida);
        Habilidades = HabilidadesBot.DeTexto(estado.Habilidades);

        var dono = Dono();
        // The owner's regen values and the maxima are set before health and stamina are restored,
        // so the caps above use the current food totals.
        CopiarDoDono(dono);
        AtualizarMaximos(dono);

        // AtualizarMaximos acabou de fixar o máximo do jeito certo (comidas
        // somadas), então aqui só tiramos o excesso.
        if (estado.Vida > 0f)
            _h.SetHealth(Mathf.Min(estado.Vida, _h.GetMaxHealth()));
        else
            _h.SetHealth(_h.GetMaxHealth());
        // A negative saved stamina means none was saved, so the bot starts full; otherwise it is
        // capped at the new maximum.
        Stamina.Atual = estado.Stamina >= 0f ? Mathf.Min(estado.Stamina, Stamina.Max) : Stamina.Max;

        // The first hunger and weight check happens 2 s after loading.
        _proximaChecagem = Time.time + 2f;
        // Ativo is set last. Update and Salvar do nothing until a load has finished.
        Ativo = true;
    }

    public void Salvar(BotState estado)
    {
        if (!Ativo || !_h) return;
        // While fallen the bot's live health is pinned at 1, so the save stores the health it
        // would stand up with instead. Otherwise a reload would bring it back at 1 HP.
        estado.Vida = _corpo && _corpo.Caido ? _h.GetMaxHealth() * Mathf.Clamp01(Plugin.VidaAoLevantar.Value) : _h.GetHealth();
        estado.Stamina = Stamina.Atual;
        estado.Comidas = Comidas.ParaTexto();
        estado.Habilidades = Habilidades.ParaTexto();
    }

    // ===== Habilidades =====

    /// <summary>Bônus de nível vindo do equipamento do bot (amuleto de aprendizado),
    /// via ModifySkillLevel do SEMan — o mesmo que o jogo usa para o dono.</summary>
    private float BonusDeNivel(Skills.SkillType tipo)
    {
        if (!_h || _h.GetSEMan() == null) return 0f;
        float atual = Habilidades.Nivel((int)tipo);
        float res = atual;
        // ModifySkillLevel adds the equipment bonus onto the ref value, so the difference is the
        // bonus alone. Base 20 raised to 25 gives 5.
        _h.GetSEMan().ModifySkillLevel(tipo, ref res);
        return res - atual;
    }

    /// <summary>Nível efetivo da habilidade: a base que o bot sobe sozinho mais o bônus
    /// do equipamento. Base é o que persiste e o que os multiplicadores de comida medem.</summary>
    public float NivelHabilidade(Skills.SkillType tipo)
        => tipo == Skills.SkillType.None ? 0f : Habilidades.Nivel((int)tipo, BonusDeNivel(tipo));

    /// <summary>Fração de upgrade exibida no painel do bot — mesma aplicação do dano.</summary>
    public float FatorHabilidade(Skills.SkillType tipo)
        => tipo == Skills.SkillType.None ? 0f : Habilidades.Fator((int)tipo, BonusDeNivel(tipo));

    /// <summary>Sorteio de acerto crítico e ferimento grave, igual ao Skills.GetSkillFactor
    /// do jogo. Um número por golpe.</summary>
    public float FatorAleatorioHabilidade(Skills.SkillType tipo)
        => Habilidades.FatorAleatorio((int)tipo, tipo == Skills.SkillType.None ? 0f : BonusDeNivel(tipo), UnityEngine.Random.value);

    /// <summary>Sobe a habilidade pelo próprio uso do bot, na curva do jogo (Skills.Raise),
    /// multiplicada pelo ganho que o SEMan do bot aplicar — sem amuleto de nada, o fator
    /// é 1 e dá o mesmo incremento base do jogo.</summary>
    public void SubirHabilidade(Skills.SkillType tipo, float valor)
    {
        if (!Ativo || !_h || tipo == Skills.SkillType.None) return;
        float fator = 1f;
        // The gain factor starts at 1 and the SEMan only multiplies it.
        _h.GetSEMan()?.ModifyRaiseSkill(tipo, ref fator);
        var def = DefinicaoDaHabilidade(tipo);
        // When the skill definition can't be found, the increase step falls back to 1.
        float passo = def != null ? def.m_increseStep : 1f;
        // Subir returns false when no whole level was gained, so the owner is only messaged on an
        // actual level-up.
        if (!Habilidades.Subir((int)tipo, valor * fator, passo, Game.m_skillGainRate)) return;

        // Avisa o dono pela assinatura da caixa de habilidade do jogo (MessageHud.ShowSkill,
        // chamado por Skills.Raise para o jogador): ícone da habilidade, o nível como está
        // no painel e a mensagem no canto da tela.
        var dono = Dono();
        if (dono == null) return;
        string nome = Localization.instance.Localize("$skill_" + tipo.ToString().ToLowerInvariant());
        dono.Message(MessageHud.MessageType.TopLeft,
            Tr.T("Seu bot subiu {0}: {1:0}", nome, Habilidades.Nivel((int)tipo)),
            0, def != null ? def.m_icon : null);
    }

    private static Skills.SkillDef DefinicaoDaHabilidade(Skills.SkillType tipo)
    {
        // Skill definitions, including icon and step, are read from the local player.
        var skills = Player.m_localPlayer ? Player.m_localPlayer.GetSkills() : null;
        if (skills == null || skills.m_skills == null) return null;
        return skills.m_skills.Find(d => d != null && d.m_skill == tipo);
    }

    /// <summary>Procura a comida no ObjectDB pelo nome do prefab. Lê duração, vida,
    /// stamina e regen direto do prefab — tudo que a mecânica do bot usa.</summary>
    public static ComidasBot.Dados? BuscarComida(string nomePrefab)
    {
        var prefab = ObjectDB.instance ? ObjectDB.instance.GetItemPrefab(nomePrefab) : null;
        var item = prefab ? prefab.GetComponent<ItemDrop>() : null;
        // Returns null when the prefab is missing or has no ItemDrop.
        if (item == null) return null;
        var shared = item.m_itemData.m_shared;
        return new ComidasBot.Dados
        {
            Duracao = shared.m_foodBurnTime,
            Vida = shared.m_food,
            Stamina = shared.m_foodStamina,
            Regen = shared.m_foodRegen,
        };
    }

    // ===== Update =====

    private void Update()
    {
        // Only the owner of the network view simulates the bot. Otherwise each client would drain
        // food and stamina and eat on its own.
        if (!Ativo || !_h || !_corpo || !_corpo.NView.IsValid() || !_corpo.NView.IsOwner()) return;

        float dt = Time.deltaTime;
        AtualizarCaido();
        AtualizarFogueira();

        var dono = Dono();
        CopiarDoDono(dono);
        AtualizarDescansado(dono);

        // As comidas passam o tempo todos os frames; a regen de vida e a soma da
        // vida máxima seguem DoRegen/CalculateTotalStats a cada 10 s do jogo.
        Comidas.Passar(dt * Game.m_foodRate);
        AtualizarMaximos(dono);

        _regenTimer += dt;
        // The regen timer keeps counting while fallen but doesn't fire, so the first regen tick
        // lands right after the bot gets up.
        if (_regenTimer >= 10f && !_corpo.Caido)
        {
            _regenTimer = 0f;
            float regen = Comidas.RegenTotal;
            if (regen > 0f && _h.GetHealth() < _h.GetMaxHealth())
            {
                float mult = 1f;
                _h.m_seman.ModifyHealthRegen(ref mult);
                _h.Heal(regen * mult * _descansadoMultVida);
            }
        }

        float regenStamina = 1f;
        _h.m_seman.ModifyStaminaRegen(ref regenStamina);
        regenStamina *= _descansadoMultStamina * Game.m_staminaRegenRate;
        // Stamina only regenerates when the bot is not encumbered and is not swimming off the
        // ground.
        bool podeRegenerar = !Pesado && (!_h.IsSwimming() || _h.IsOnGround());
        Stamina.Passar(dt, regenStamina, podeRegenerar);

        // "Não aguento mais andar": com a stamina zerada e pesado, o bot anda uns
        // passinhos e para (EvitarMovimento trava o movimento quando as duas coisas
        // valem).
        if (Pesado && !_corpo.Caido)
        {
            bool andando = _h.m_moveDir.magnitude > 0.1f;
            if (andando && Stamina.Tem())
                Stamina.Usar((dono ? dono.m_encumberedStaminaDrain : 10f) * dt * Game.m_staminaRate);

            // This warns once per heavy spell. The flag clears only when the bot stops being heavy
            // or falls.
            if (!Stamina.Tem() && !_avisouTravado)
            {
                _avisouTravado = true;
                _corpo.Falar(Tr.T("Não aguento mais andar, {0}! Tira peso de mim.", NomeDono()), 6f);
            }
        }
        else
        {
            _avisouTravado = false;
        }

        // Fome, cura e peso numa varredura leve ~1x por segundo — não precisa de tempo real.
        if (Time.time >= _proximaChecagem && !_corpo.Caido)
        {
            _proximaChecagem = Time.time + 1f;
            AtualizarPeso(dono);
            ReporDaMochila();
            ComerSePrecisar();
            AvisarComida();
            AvisarDurabilidade();
            TomarPocaoSePrecisar();
            AvisarMochilaCheia();
        }
    }

    private Player Dono() => _corpo ? Player.GetPlayer(_corpo.DonoId) : null;
    private string NomeDono() => _corpo ? _corpo.NomeDono : "";

    /// <summary>Os parâmetros de regen de stamina vêm do personagem do dono.</summary>
    private void CopiarDoDono(Player dono)
    {
        if (!dono) return;
        Stamina.Regen = dono.m_staminaRegen;
        Stamina.Atraso = dono.m_staminaRegenDelay;
        Stamina.MultTempo = dono.m_staminaRegenTimeMultiplier;
    }

    /// <summary>Vida e stamina máximas: a base do jogador mais as comidas que o bot tem
    /// ativas — o mesmo cálculo do CalculateTotalStats do jogo.</summary>
    private void AtualizarMaximos(Player dono)
    {
        // Without an owner, the bases fall back to 25 health and 50 stamina.
        float baseVida = dono ? dono.m_baseHP : 25f;
        float baseStamina = dono ? dono.m_baseStamina : 50f;
        var (vidaMax, staminaMax) = Comidas.Totais(baseVida, baseStamina);
        Stamina.Max = staminaMax;
        // Max health is only pushed when it moves by more than 0.01, not every frame. When a food
        // runs out and the max drops, current health is cut down to match.
        if (Mathf.Abs(vidaMax - _ultimaVidaMax) > 0.01f)
        {
            _ultimaVidaMax = vidaMax;
            _h.SetMaxHealth(vidaMax);
            if (_h.GetHealth() > vidaMax) _h.SetHealth(vidaMax);
        }
    }

    /// <summary>O bônus de descansado vem como status no personagem do dono.</summary>
    private void AtualizarDescansado(Player dono)
    {
        // The bot is rested only while its owner is, and its multipliers follow the owner's
        // effect.
        var se = dono ? dono.GetSEMan().GetStatusEffect(SEMan.s_statusEffectRested) : null;
        if (se == null)
        {
            _descansadoRestante = 0f;
            _descansadoMultStamina = 1f;
            _descansadoMultVida = 1f;
            return;
        }
        _descansadoRestante = se.GetRemaningTime();
        _descansadoIcone = se.m_icon;
        _descansadoNome = se.m_name;
        var stats = se as SE_Stats;
        _descansadoMultStamina = stats ? stats.m_staminaRegenMultiplier : 1f;
        _descansadoMultVida = stats ? stats.m_healthRegenMultiplier : 1f;
    }

    // ===== Correndo =====

    /// <summary>
    /// Chamado pelo Humanoid.UpdateRun do bot: corre ou não, gastando stamina como
    /// o jogador faria (ControlledUpdate). Sem stamina ou encumbered, anda.
    /// </summary>
    public bool PodeCorrer(float dt)
    {
        // Before loading, running is left to the game unchanged.
        if (!Ativo) return true;
        if (Pesado || !Stamina.Tem()) return false;

        var dono = Dono();
        float dreno = dono ? dono.m_runStaminaDrain : 10f;
        // With dt 0.02, a drain of 10 and all rates at 1, each frame costs 0.2 stamina.
        Stamina.Usar(dt * dreno * Game.m_moveStaminaRate * Game.m_staminaRate);
        return Stamina.Tem();
    }

    // ===== Peso e durabilidade =====

    private void AtualizarPeso(Player dono)
    {
        float p = 0f;
        if (_corpo.MochilaInv != null) p += PesoDaMochila(_corpo.MochilaInv);
        if (_corpo.Inventario != null) p += _corpo.Inventario.GetTotalWeight();
        Peso = p;

        // Bônus de peso per-stack dos efeitos de equipamento (lvl_set_angel etc).
        float statusBonus = 0f;
        // Passing 0 as the base leaves only what the bot's own status effects add. The bonus is
        // scaled by the carry rate below.
        _h.m_seman.ModifyMaxCarryWeight(0f, ref statusBonus);

        // Capacidade do bot: a base do config quando definida; senão a do dono, sem os
        // cinturões que ele veste; sem dono, 300.
        float baseCarry;
        if (Plugin.PesoBase.Value > 0f)
        {
            baseCarry = Plugin.PesoBase.Value * Game.m_carryWeightRate;
        }
        else if (dono != null)
        {
            // The owner's GetMaxCarryWeight already includes the belts he wears, so their bonus is
            // taken back out. For example, 450 with a 150 belt active gives 300 at rate 1.
            baseCarry = dono.GetMaxCarryWeight() - BonusDosCinturoesVestidos(dono) * Game.m_carryWeightRate;
        }
        else
        {
            baseCarry = 300f * Game.m_carryWeightRate;
        }
        PesoMax = baseCarry + statusBonus * Game.m_carryWeightRate;

        // A weight exactly at the maximum does not count as heavy.
        bool novo = Peso > PesoMax;
        // The encumbered effect and the speech happen only on the transition, not on every check.
        if (novo != Pesado)
        {
            Pesado = novo;
            if (novo)
            {
                _h.m_seman.AddStatusEffect(SEMan.s_statusEffectEncumbered, false);
                _corpo.Falar(Tr.T("Tô pesado, {0}!", NomeDono()), 6f);
            }
            else _h.m_seman.RemoveStatusEffect(SEMan.s_statusEffectEncumbered, true);
        }
    }

    /// <summary>
    /// Bônus de capacidade dos cinturões que o dono está vestindo. Conta por efeito uma
    /// vez só, e só se o efeito estiver ativo no SEMan do dono.
    /// </summary>
    private static float BonusDosCinturoesVestidos(Player dono)
    {
        var vistos = new HashSet<int>();
        float bonus = 0f;
        foreach (var item in dono.GetInventory().GetEquippedItems())
        {
            if (item.m_shared.m_equipStatusEffect is not SE_Stats se ||
                se.m_addMaxCarryWeight == 0f) continue;
            // Each effect is counted once by NameHash, so two equipped items carrying the same
            // effect don't stack the bonus.
            if (!vistos.Add(se.NameHash())) continue;
            // A belt whose effect is not active on the owner adds nothing.
            if (dono.GetSEMan().HaveStatusEffect(se.NameHash()))
                bonus += se.m_addMaxCarryWeight;
        }
        return bonus;
    }

    /// <summary>
    /// Peso da mochila na forma que o bot usa: o redutor do equipamento do bot
    /// vale só nas linhas pesadas (acima da janela leve do config), item a
    /// item — o jogo aplica o fator na mochila inteira.
    /// </summary>
    public static float PesoDaMochila(Inventory mochila)
    {
        int h = mochila.GetHeight();
        int n = Plugin.LinhasPesoReduzido.Value;
        float fator = PesoReduzido.Fator(Plugin.ReducaoPeso.Value);
        float soma = 0f;
        foreach (var item in mochila.GetAllItems())
        {
            float w = item.GetWeight();
            // The reduction applies per item, only on the heavy rows. With a factor of 0.5, a
            // 10-weight item on such a row counts 5 and the same item on a light row counts 10.
            if (PesoReduzido.LinhaReduzida(item.m_gridPos.y, h, n)) w *= fator;
            soma += w;
        }
        return soma;
    }

    private void AvisarMochilaCheia()
    {
        var inv = _corpo.MochilaInv;
        // A missing backpack counts as not full.
        bool cheia = inv != null && !inv.HaveEmptySlot();
        if (cheia && !_mochilaCheia)
            _corpo.Falar(Tr.T("Tô cheio, {0}!", NomeDono()), 6f);
        // The full warning only fires on the step from not full to full.
        _mochilaCheia = cheia;
    }

    // ===== Fome =====

    private void ComerSePrecisar()
    {
        if (_corpo.Inventario == null) return;

        // Percorre o painel de comida na ordem da tela — de cima para baixo e da
        // esquerda para a direita (contrato com o empacotamento do que o dono
        // deixa na mochila).
        foreach (var (x, y) in PainelLayout.Posicoes(Espaco.Comida))
        {
            var item = _corpo.Inventario.GetItemAt(x, y);
            if (item == null || item.m_dropPrefab == null) continue;

            string nome = item.m_dropPrefab.name;
            if (!Comidas.PodeComer(nome)) continue;

            var dados = BuscarComida(nome);
            if (dados == null) continue;

            // At most one food is eaten per one-second check. The first edible slot in screen
            // order wins.
            if (Comidas.Comer(nome, dados.Value))
            {
                _corpo.Inventario.RemoveOneItem(item);
                AtualizarMaximos(Dono());
                _corpo.Falar(Tr.T("Comi {0}.", Localization.instance.Localize(item.m_shared.m_name)), 6f);
                VidaBot.AoComer(nome);
                return;
            }
        }

        // Reached only when nothing was eaten this check. The hunger warning repeats at most every
        // 300 s while fewer than 3 foods are active.
        if (Comidas.Quantidade < ComidasBot.Maximo && Time.time >= _proximoAvisoFome)
        {
            _proximoAvisoFome = Time.time + 300f;
            _corpo.Falar(Comidas.Quantidade == 0
                ? Tr.T("Tô com fome, {0}!", NomeDono())
                : Tr.T("{0}, acabou a comida do meu painel.", NomeDono()), 6f);
        }
    }

    // ===== Recarga da mochila =====

    /// <summary>
    /// Arruma o equipamento e repõe os painéis a partir da mochila: completa as pilhas
    /// de comida, poção e flechas, põe flechas para o arco, tocha na mão esquerda e
    /// a melhor comida nos slots vazios.
    /// </summary>
    private void ReporDaMochila()
    {
        var inv = _corpo.Inventario;
        var mochila = _corpo.MochilaInv;
        if (inv == null || mochila == null) return;

        BotEquipamento.Arrumar(inv, mochila);
        // Arrumar still runs with an empty backpack; only the restocking below is skipped.
        if (mochila.NrOfItems() == 0) return;

        bool mudou = false;
        foreach (var painel in new[] { Espaco.Comida, Espaco.Pocao, Espaco.Flechas })
        foreach (var (x, y) in PainelLayout.Posicoes(painel))
        {
            var visivel = inv.GetItemAt(x, y);
            if (visivel == null) continue;
            int falta = visivel.m_shared.m_maxStackSize - visivel.m_stack;
            // This iterates a copy of the backpack list, because RemoveItem below changes the
            // backpack while the loop is still walking it.
            foreach (var pilha in new List<ItemDrop.ItemData>(mochila.GetAllItems()))
            {
                if (falta <= 0) break;
                if (pilha.m_shared.m_name != visivel.m_shared.m_name) continue;
                // Only stacks with the same name and the same quality merge into the panel slot.
                if (pilha.m_quality != visivel.m_quality) continue;
                int quanto = Math.Min(falta, pilha.m_stack);
                visivel.m_stack += quanto;
                falta -= quanto;
                // A backpack stack that is fully used is removed; otherwise only its count goes
                // down.
                if (quanto >= pilha.m_stack) mochila.RemoveItem(pilha);
                else pilha.m_stack -= quanto;
                mudou = true;
            }
        }

        // Arco descarregado -> puxa flechas da mochila, no slot certo para a munição.
        foreach (var (x, y) in PainelLayout.Posicoes(Espaco.Flechas))
        {
            if (inv.GetItemAt(x, y) != null) continue;
            // Arrows are only pulled when the bow slot holds something. The largest matching ammo
            // stack is moved whole.
            var (ax, ay) = PainelLayout.Posicoes(Espaco.Arco)[0];
            var arco = inv.GetItemAt(ax, ay);
            if (arco == null) continue;
            ItemDrop.ItemData muniDaMochila = null;
            foreach (var it in mochila.GetAllItems())
            {
                if (it.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Ammo &&
                    it.m_shared.m_ammoType == arco.m_shared.m_ammoType &&
                    (muniDaMochila == null || it.m_stack > muniDaMochila.m_stack))
                    muniDaMochila = it;
            }
            if (muniDaMochila != null)
            {
                inv.MoveItemToThis(mochila, muniDaMochila, muniDaMochila.m_stack, x, y);
                mudou = true;
            }
        }

        // Slot da tocha vazio -> primeira tocha ainda inteira da mochila.
        foreach (var (x, y) in PainelLayout.Posicoes(Espaco.Tocha))
        {
            if (inv.GetItemAt(x, y) != null) continue;
            ItemDrop.ItemData tochaDaMochila = null;
            foreach (var it in mochila.GetAllItems())
            {
                if (it.m_shared.m_itemType != ItemDrop.ItemData.ItemType.Torch) continue;
                // Torches at zero durability are skipped. Torches without durability are always
                // accepted.
                if (it.m_shared.m_useDurability && it.m_durability <= 0f) continue;
                tochaDaMochila = it;
                break;
            }
            if (tochaDaMochila != null)
            {
                inv.MoveItemToThis(mochila, tochaDaMochila, tochaDaMochila.m_stack, x, y);
                mudou = true;
            }
        }

        // Repõe por refeição, a que enche mais primeiro, sem repetir a que já
        // está no painel.
        foreach (var (x, y) in PainelLayout.Posicoes(Espaco.Comida))
        {
            if (inv.GetItemAt(x, y) != null) continue;
            ItemDrop.ItemData melhor = null;
            foreach (var item in mochila.GetAllItems())
            {
                if (!BotEquipamento.Permitido(x, y, item)) continue;
                // ComidaNoPainel reads the live panel, so a food placed in an earlier slot of this
                // same loop also counts as a duplicate.
                if (ComidaNoPainel(inv, item.m_shared.m_name)) continue; // sem duplicata
                // Ties keep the first item found.
                if (melhor == null || ValorComida(item) > ValorComida(melhor)) melhor = item;
            }
            if (melhor != null)
            {
                inv.MoveItemToThis(mochila, melhor, melhor.m_stack, x, y);
                mudou = true;
            }
        }

        // Changed is raised once, and only when something actually moved.
        if (mudou)
        {
            mochila.Changed();
            inv.Changed();
        }
    }

    /// <summary>Essa comida já está em algum slot do painel de comida?</summary>
    private static bool ComidaNoPainel(Inventory painel, string nome)
    {
        foreach (var pos in PainelLayout.Posicoes(Espaco.Comida))
        {
            var slot = painel.GetItemAt(pos.x, pos.y);
            if (slot != null && slot.m_shared.m_name == nome) return true;
        }
        return false;
    }

    /// <summary>Quanto a comida enche: vida mais stamina.</summary>
    private static float ValorComida(ItemDrop.ItemData i)
        => i.m_shared.m_food + i.m_shared.m_foodStamina;

    /// <summary>
    /// Durabilidade no painel: falas nos marcos e quebra de
    /// verdade — o item zerado sai do equipamento e vai para a mochila.
    /// O marco fica no item (m_customData), não na memória.
    /// </summary>
    private void AvisarDurabilidade()
    {
        var inv = _corpo.Inventario;
        if (inv == null) return;
        bool pedeConserto = false;
        var zerados = new List<ItemDrop.ItemData>();

        foreach (var item in inv.GetAllItems())
        {
            if (!item.m_shared.m_useDurability) continue;
            // Tocha fica de fora: é consumida até zerar e repõe outra da mochila
            // (ReporDaMochila) — cada marco falaria uma vez por tocha, e o aviso
            // viraria spam.
            if (item.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Torch) continue;
            float max = item.GetMaxDurability();
            if (max <= 0f) continue;

            float pct = item.m_durability / max * 100f;
            // Zeroed items are only collected here and moved after the loop, because TirarQuebrado
            // takes items out of the inventory being iterated.
            if (pct <= 0f) zerados.Add(item);

            // Nenhuma (101) sits above any percentage, so it means no milestone has been spoken yet
            // for this item.
            int ultimo = AvisoDurabilidade.Nenhuma;
            if (item.m_customData.TryGetValue(ChaveAvisoDurabilidade, out var txt))
                int.TryParse(txt, out ultimo);

            int marco = AvisoDurabilidade.Proximo(pct, ultimo, out int novoUltimo);
            if (novoUltimo != ultimo)
            {
                // When Proximo hands back Nenhuma the stored key is removed rather than saved, so the
                // item's custom data only holds a milestone that was actually passed.
                if (novoUltimo == AvisoDurabilidade.Nenhuma) item.m_customData.Remove(ChaveAvisoDurabilidade);
                else item.m_customData[ChaveAvisoDurabilidade] = novoUltimo.ToString();
            }
            // A negative milestone means there is nothing new to say for this item.
            if (marco < 0) continue;

            string nome = Localization.instance.Localize(item.m_shared.m_name);
            _falasAviso.Enqueue(marco == 0
                ? Tr.T("Meu item {0} quebrou!", nome)
                : Tr.T("Meu item {0} tá com {1}%.", nome, marco));

            if (AvisoDurabilidade.PedeConserto(marco)) pedeConserto = true;
        }

        foreach (var item in zerados) TirarQuebrado(item);

        // Pede conserto no máximo uma vez a cada 5 minutos.
        if (pedeConserto && Time.time - _pediuConsertoEm > 300f)
        {
            _pediuConsertoEm = Time.time;
            _falasAviso.Enqueue(Tr.T(
                "Posso consertar minhas coisas, {0}? Manda /bot consertar.", NomeDono()));
        }
    }

    /// <summary>
    /// Item de durabilidade zerado: desequipa se estiver vestindo e guarda na
    /// mochila, com o marco de quebrado no m_customData.
    /// Ferramenta na mão fica onde está.
    /// </summary>
    private void TirarQuebrado(ItemDrop.ItemData item)
    {
        // A tool in hand stays where it is even at zero durability.
        if (BotEquipamento.FerramentasNaMao.Contains(item)) return;
        var inv = _corpo.Inventario;
        var mochila = _corpo.MochilaInv;

        if (_h.IsItemEquiped(item)) _h.UnequipItem(item, false);
        // m_equipped is cleared directly as well as through UnequipItem.
        item.m_equipped = false;
        item.m_customData[ChaveQuebrado] = "1";
        // With no empty backpack slot the broken item stays in the inventory, but it is still
        // unequipped and marked broken.
        if (mochila != null && mochila.HaveEmptySlot()) mochila.MoveItemToThis(inv, item);
        Plugin.Log.LogInfo($"Bot: {item.m_shared.m_name} quebrou e saiu do equipamento.");
    }

    /// <summary>Avisa o dono quando uma comida do painel chega na metade, está acabando
    /// ou acaba de vez, contando o painel e a mochila.</summary>
    private void AvisarComida()
    {
        var inv = _corpo.Inventario;
        if (inv == null) return;
        var contagem = new Dictionary<string, int>();
        foreach (var pos in PainelLayout.Posicoes(Espaco.Comida))
        {
            var item = inv.GetItemAt(pos.x, pos.y);
            if (item == null) continue;
            string nome = item.m_shared.m_name;
            contagem[nome] = (contagem.TryGetValue(nome, out int c) ? c : 0) + item.m_stack;
        }
        var mochila = _corpo.MochilaInv;
        if (mochila != null)
        foreach (var item in mochila.GetAllItems())
        {
            // Backpack items only add to foods already on the panel; other foods in the backpack
            // are not tracked.
            if (!contagem.TryGetValue(item.m_shared.m_name, out int c)) continue;
            contagem[item.m_shared.m_name] = c + item.m_stack;
        }

        foreach (var falta in _avisoComida.Atualizar(contagem))
        {
            string nome = Localization.instance.Localize(falta.Key);
            switch (falta.Value)
            {
                case NivelComida.Metade:
                    _falasAviso.Enqueue(Tr.T("Tô na metade da comida {0}, depois me dá mais!", nome));
                    break;
                case NivelComida.Acabando:
                    _falasAviso.Enqueue(Tr.T("Já vai acabar minha comida {0}, tem mais aí?", nome));
                    break;
                case NivelComida.Acabou:
                    _falasAviso.Enqueue(Tr.T("Minha comida {0} acabou!", nome));
                    break;
            }
        }

        // Food and durability lines share one queue. At most one line is spoken every 6 s, and
        // each stays for 10 s.
        if (_falasAviso.Count > 0 && Time.time >= _proximaFalaAviso)
        {
            _proximaFalaAviso = Time.time + 6f;
            _corpo.Falar(_falasAviso.Dequeue(), 10f);
        }
    }

    // ===== Poção de cura =====

    /// <summary>Tomou dano nos últimos 10 s.</summary>
    public bool ApanhouAgora => Time.time - ApanhouEm < 10f;

    /// <summary>
    /// Bebe cura (SE_Stats com healthOverTime ou healthUpFront) quando a vida está baixa
    /// e houve dano recente; com veneno ou fogo no corpo, bebe a poção que resiste a eles.
    /// </summary>
    private void TomarPocaoSePrecisar()
    {
        if (_corpo.Inventario == null) return;

        // Vida baixa só com sinal de dano recente (10 s).
        float vida = _h.GetHealth();
        float frac = _h.GetMaxHealth() > 0f ? vida / _h.GetMaxHealth() : 1f;
        // Healing is only considered below 40% health with damage in the last 10 s.
        if (frac < 0.4f && ApanhouAgora)
            if (Beber(EhCura)) return;

        if (_h.m_seman.HaveStatusEffect(SEMan.s_statusEffectPoison))
            if (Beber(se => Resiste(se, HitData.DamageType.Poison))) return;

        if (_h.m_seman.HaveStatusEffect(SEMan.s_statusEffectBurning))
            Beber(se => Resiste(se, HitData.DamageType.Fire));
    }

    /// <summary>Bebe a primeira poção do painel que serve e que o seman não está
    /// recusando — o mesmo CanAdd do jogo: sem repetir nem o mesmo efeito nem a
    /// mesma categoria.</summary>
    private bool Beber(System.Func<SE_Stats, bool> serve)
    {
        foreach (var pos in PainelLayout.Posicoes(Espaco.Pocao))
        {
            var item = _corpo.Inventario.GetItemAt(pos.x, pos.y);
            if (!(item?.m_shared.m_consumeStatusEffect is SE_Stats se) || !serve(se)) continue;
            // A potion whose effect is already active, or whose category is taken, is passed over
            // for the next slot.
            if (_h.m_seman.HaveStatusEffect(se.NameHash())) continue;
            if (!string.IsNullOrEmpty(se.m_category) && _h.m_seman.HaveStatusEffectCategory(se.m_category)) continue;

            _h.m_seman.AddStatusEffect(se, true);
            _corpo.Inventario.RemoveOneItem(item);
            _corpo.Falar(Tr.T("Tomei {0}.", Localization.instance.Localize(item.m_shared.m_name)), 6f);
            return true;
        }
        return false;
    }

    private static bool EhCura(SE_Stats se) => se.m_healthOverTime > 0f || se.m_healthUpFront > 0f;

    private static bool Resiste(SE_Stats se, HitData.DamageType tipo)
    {
        foreach (var mod in se.m_mods)
            if (mod.m_type == tipo &&
                (mod.m_modifier == HitData.DamageModifier.Resistant ||
                 mod.m_modifier == HitData.DamageModifier.VeryResistant ||
                 mod.m_modifier == HitData.DamageModifier.Immune))
                return true;
        return false;
    }

    // ===== Linhas do HUD =====

    /// <summary>Uma linha do quadro de status do bot no HUD, com barra opcional.</summary>
    public struct LinhaStatus
    {
        public Sprite Icone;
        public string Texto;
        public Color CorTexto;
        /// <summary>
        /// Fill runs from 0 to 1; a negative value hides the bar.
        /// </summary>
        public float Barra;   // 0..1 enche; negativo some (a fala de status)
        public Color CorBarra;
        // O que fica com letra de tamanho normal no HUD.
        public bool Principal;
    }

    /// <summary>As linhas do quadro de status do bot: vida e stamina como barras, caído,
    /// modo de luta, arma em uso com o nível, comidas com o tempo que cada uma ainda
    /// segura, descansado e efeitos ativos.</summary>
    public void Linhas(List<LinhaStatus> saida, Sprite iconePeso)
    {
        saida.Clear();
        if (!Ativo || !_h) return;
        var loc = Localization.instance;

        // Vida e stamina como barra curta no canto.
        float vida = _h.GetHealth(), vidaMax = Mathf.Max(1f, _h.GetMaxHealth());
        saida.Add(new LinhaStatus { Texto = Tr.T("Vida {0:0}/{1:0}", vida, vidaMax), CorTexto = Branco, Principal = true,
            Barra = vida / vidaMax, CorBarra = new Color(0.75f, 0.12f, 0.12f, 0.95f) });
        float sMax = Mathf.Max(1f, Stamina.Max);
        saida.Add(new LinhaStatus { Texto = Tr.T("Stamina {0:0}/{1:0}", Stamina.Atual, sMax), CorTexto = Branco, Principal = true,
            Barra = Stamina.Atual / sMax, CorBarra = new Color(0.85f, 0.65f, 0.05f, 0.95f) });
        if (_corpo && _corpo.Caido)
            saida.Add(new LinhaStatus { Texto = Tr.T("CAÍDO  levanta em {0}", Tempo(TempoCaidoRestante)), CorTexto = Vermelho, Barra = -1f, Principal = true });

        // Modo e estilo de luta: aparecem sempre, para o dono ver que o /bot mudou
        // sem precisar de resposta no chat.
        var companhia = GetComponent<CompanionAI>();
        bool cauteloso = companhia && companhia.Cauteloso;
        saida.Add(new LinhaStatus
        {
            Texto = Tr.T("Luta: {0} / {1}", Luta.NaTela(BotManager.Modo), Luta.NaTela(BotManager.Estilo)) + (cauteloso ? "  (cauteloso)" : ""),
            CorTexto = cauteloso ? Vermelho : Branco,
            Barra = -1f,
        });

        // Arma em uso (só conta o m_skillType da arma) + o nível dela e o do bloqueio,
        // já com o bônus do equipamento aplicado pelo ModifySkillLevel do SEMan.
        var arma = _h.GetCurrentWeapon();
        if (arma != null && arma.m_shared.m_skillType != Skills.SkillType.None)
        {
            var skill = arma.m_shared.m_skillType;
            string nomeSkill = loc.Localize("$skill_" + skill.ToString().ToLowerInvariant());
            // Ícone da própria arma, não o da habilidade.
            saida.Add(new LinhaStatus
            {
                Icone = arma.GetIcon(),
            Texto = $"{nomeSkill} {NivelHabilidade(skill):0}  ·  {loc.Localize("$skill_blocking")} {NivelHabilidade(Skills.SkillType.Blocking):0}",
                CorTexto = Branco,
                Barra = -1f,
            });
        }

        if (Comidas.Lista.Count == 0)
            saida.Add(new LinhaStatus { Texto = Tr.T("Sem comida"), CorTexto = Cinza, Barra = -1f });
        foreach (var c in Comidas.Lista)
        {
            var prefab = ObjectDB.instance ? ObjectDB.instance.GetItemPrefab(c.Nome) : null;
            var item = prefab ? prefab.GetComponent<ItemDrop>()?.m_itemData : null;
            string nomeLoc = item != null ? loc.Localize(item.m_shared.m_name) : c.Nome;
            // O que sobra da comida, convertido pela taxa de comida do jogo.
            saida.Add(new LinhaStatus
            {
                Icone = item?.GetIcon(),
                Texto = Tr.T("{0}  {1}", nomeLoc, Tempo(c.Tempo / Mathf.Max(0.01f, Game.m_foodRate))),
                CorTexto = Branco, Barra = -1f,
            });
        }
        if (_descansadoRestante > 0f)
        {
            // Sem nome guardado, cai no token padrão do descansado.
            string nomeRest = loc.Localize(string.IsNullOrEmpty(_descansadoNome)
                ? "$se_rested_name"
                : _descansadoNome);
            saida.Add(new LinhaStatus
            {
                Icone = _descansadoIcone,
                Texto = nomeRest + "  " + Tempo(_descansadoRestante),
                CorTexto = Branco, Barra = -1f,
            });
        }

        // Efeitos ativos no bot, com o tempo que ainda seguram quando têm duração.
        foreach (var effect in _h.m_seman.GetStatusEffects())
        {
            // Effects without a name are not listed.
            if (effect == null || string.IsNullOrEmpty(effect.m_name)) continue;
            string ef = loc.Localize(effect.m_name);
            if (effect.m_ttl > 0f) ef += "  " + Tempo(effect.GetRemaningTime());
            // Sobrepeso em vermelho.
            saida.Add(new LinhaStatus { Icone = effect.m_icon, Texto = ef, CorTexto = effect.NameHash() == SEMan.s_statusEffectEncumbered ? Vermelho : Branco, Barra = -1f });
        }
    }

    /// <summary>Duração do jeito do jogo: "Xm" a partir de um minuto, "Xs" até lá.</summary>
    private static string Tempo(float segundos)
    {
        if (segundos < 0f) segundos = 0f;
        // Negative times show as 0s.
        int s = Mathf.CeilToInt(segundos);
        // Values round up. 59.2 s becomes 60 and shows "1m", and 90 s shows "2m".
        return s < 60 ? $"{s}s" : $"{Mathf.CeilToInt(s / 60f)}m";
    }

    // ===== Fogueira =====

    /// <summary>O CompanionAI chama isso quando o bot está perto de uma fogueira.</summary>
    public void PertoDoFogo() => _ultimoFogo = Time.time;

    private void AtualizarFogueira()
    {
        var seman = _h.GetSEMan();
        if (seman == null) return;

        // PertoDoFogo has to be called at least every 0.25 s, or the campfire effect drops.
        bool perto = Time.time - _ultimoFogo < 0.25f;
        bool tem = seman.HaveStatusEffect(SEMan.s_statusEffectCampFire);

        if (perto && !tem) seman.AddStatusEffect(SEMan.s_statusEffectCampFire, false);
        else if (!perto && tem) seman.RemoveStatusEffect(SEMan.s_statusEffectCampFire);
    }

    // ===== Cair e levantar =====

    public void Cair()
    {
        if (!_h || !_corpo || !_corpo.NView.IsOwner()) return;
        // Health is set to 1 on every call, even when the bot is already down.
        _h.SetHealth(1f);
        if (_corpo.Caido) return;
        // Conta a queda nas estatísticas do bot.
        VidaBot.Contar(Diario.Quedas, 1);

        _corpo.NView.GetZDO().Set(BotBody.ChaveCaido, true);
        // The local timer and the network deadline come from the same config value, both with a
        // floor of 1 s.
        _caidoAte = Time.time + Mathf.Max(1f, Plugin.TempoCaido.Value);
        // O fim da queda vai para o ZDO no tempo da rede.
        _corpo.NView.GetZDO().Set(BotBody.ChaveCaidoAte,
            ZNet.instance.GetTime().Ticks + (long)(Mathf.Max(1f, Plugin.TempoCaido.Value) * TimeSpan.TicksPerSecond));
        _h.SetMoveDir(Vector3.zero);
        _corpo.Falar(Tr.T("Caí! Me ajuda, {0}!", NomeDono()), 6f);
        Plugin.Log.LogInfo("Bot caiu.");
    }

    public void Levantar(bool revivido)
    {
        if (!_h || !_corpo || !_corpo.Caido) return;
        _corpo.NView.GetZDO().Set(BotBody.ChaveCaido, false);
        // Levanta com a fração de vida do config.
        _h.SetHealth(Mathf.Max(1f, _h.GetMaxHealth() * Mathf.Clamp01(Plugin.VidaAoLevantar.Value)));
        _corpo.Falar(revivido ? Tr.T("Valeu, {0}!", NomeDono()) : Tr.T("Levantei."), 6f);
        Plugin.Log.LogInfo(revivido ? "Bot foi revivido." : "Bot levantou sozinho.");
    }

    public float TempoCaidoRestante
    {
        get
        {
            if (!_corpo || !_corpo.Caido) return 0f;
            return Mathf.Max(0f, _caidoAte - Time.time);
        }
    }

    private float _caidoAte;

    private void AtualizarCaido()
    {
        if (!_corpo.Caido) return;
        // While down, health is held at 1 or more so that further hits can't finish the bot.
        if (_h.GetHealth() < 1f) _h.SetHealth(1f);
        if (Time.time >= _caidoAte) Levantar(false);
    }
}
