using BepInEx;
using HarmonyLib;
using JarvisCompanion.Core;
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace JarvisCompanion
{
    /// Cria e registra na cena de rede o molde do bot, feito a partir do
    /// prefab do jogador.
    internal static class BotPrefab
    {
        public const string NomePrefab = "JarvisCompanion";
        public static readonly int Hash = NomePrefab.GetStableHashCode();

        private static GameObject _guarda, _molde;

        public static void Registrar(ZNetScene cena)
        {
            try
            {
                // Returns early if this scene already holds a prefab with this name, so the list
                // never gets a second entry for the bot.
                if (cena.m_prefabs.Any(p => p && p.name == NomePrefab))
                    return;

                // The template is built only once and reused for every later scene. Its inactive
                // parent is kept with DontDestroyOnLoad so it survives scene loads.
                if (_molde == null)
                    _molde = Criar(cena);

                if (_molde != null)
                {
                    cena.m_prefabs.Add(_molde);
                    Plugin.Log.LogInfo("Molde do bot registrado na rede.");
                }
            }
            catch (Exception e)
            {
                // On failure the bot is not registered, but the scene setup that called this still
                // goes on.
                Plugin.Log.LogError("Falha ao criar o molde do bot: " + e);
            }
        }

        private static readonly string[] Remover = new[]
        {
            "Player", "PlayerController", "Talker", "Skills",
        };

        private static GameObject Criar(ZNetScene cena)
        {
            GameObject original = cena.m_prefabs.FirstOrDefault(p => p && p.name == "Player");
            if (original == null)
            {
                Game g = UnityEngine.Object.FindAnyObjectByType<Game>();
                if (g)
                    original = g.m_playerPrefab;
            }
            if (original == null)
            {
                Plugin.Log.LogError("Não achei o prefab 'Player' no jogo. O bot não vai funcionar.");
                return null;
            }

            // O molde precisa ter um pai, e esse pai não pode estar ativo.
            _guarda = new GameObject(NomePrefab + "_Guarda");
            _guarda.SetActive(false);
            UnityEngine.Object.DontDestroyOnLoad(_guarda);

            // Instanciado no estado certo: o que nasce desligado nunca passa por Awake
            GameObject molde = UnityEngine.Object.Instantiate(original, _guarda.transform, false);
            molde.name = NomePrefab;

            Plugin.Log.LogInfo("Componentes do Player: " + string.Join(", ",
                molde.GetComponents<Component>().Select(c => c.GetType().Name))
                + " | camada: " + LayerMask.LayerToName(molde.layer));

            // Um Humanoid novo recebe os campos de Character e Humanoid do 'Player'.
            Player origem = molde.GetComponent<Player>();
            // Copying must happen before the removal loop below, because that loop destroys the
            // Player it reads from.
            Humanoid humanoide = molde.AddComponent<Humanoid>();
            // DeclaredOnly in CopiarCampos means each call copies only the fields of one type, so
            // both levels need a call.
            CopiarCampos(typeof(Character), origem, humanoide);
            CopiarCampos(typeof(Humanoid), origem, humanoide);

            // Remove os componentes próprios do jogador.
            foreach (string nome in Remover)
            {
                Component c = molde.GetComponent(nome);
                // DestroyImmediate removes the component at once. The component list logged at the
                // end therefore no longer shows it.
                if (c != null) UnityEngine.Object.DestroyImmediate(c);
            }

            humanoide.m_name = "Bot";
            humanoide.m_faction = Character.Faction.Players;
            humanoide.m_group = NomePrefab;
            humanoide.m_boss = false;

            // Sem itens iniciais nem aleatórios
            humanoide.m_defaultItems = new GameObject[0];
            humanoide.m_randomWeapon = new GameObject[0];
            humanoide.m_randomArmor = new GameObject[0];
            humanoide.m_randomShield = new GameObject[0];
            humanoide.m_randomSets = new Humanoid.ItemSet[0];
            humanoide.m_randomItems = new Humanoid.RandomItem[0];

            molde.layer = LayerMask.NameToLayer("character");

            // Nem persistente nem distante
            ZNetView netview = molde.GetComponent<ZNetView>();
            netview.m_persistent = false;
            netview.m_distant = false;

            // A mochila é um container filho cuja raiz é o próprio bot.
            GameObject objMochila = new GameObject("Inventario");
            objMochila.transform.SetParent(molde.transform, false);
            Container mochila = objMochila.AddComponent<Container>();
            mochila.m_name = Tr.T("Mochila do bot");
            // 8 x 4 gives 32 slots.
            mochila.m_width = 8;
            mochila.m_height = 4;
            // The child has no ZNetView of its own, so the container uses the bot's.
            mochila.m_rootObjectOverride = netview;
            mochila.m_privacy = Container.PrivacySetting.Public;
            mochila.m_checkGuardStone = false;
            mochila.m_autoDestroyEmpty = false;
            // Usa o fundo do baú de madeira do jogo
            GameObject bau = cena.m_prefabs.FirstOrDefault(p => p && p.name == "piece_chest_wood");
            Container modeloBau = bau ? bau.GetComponent<Container>() : null;
            // If the wooden chest is not found, the backpack keeps its default background.
            if (modeloBau) mochila.m_bkg = modeloBau.m_bkg;

            molde.AddComponent<CompanionAI>();
            molde.AddComponent<BotBody>();
            molde.AddComponent<BotStatus>();

            Plugin.Log.LogInfo("Molde do bot criado. Componentes: " + string.Join(", ",
                molde.GetComponents<Component>().Select(c => c.GetType().Name)));
            return molde;
        }

        /// Copia por reflexão os campos serializados declarados num tipo,
        /// incluindo os privados marcados com SerializeField.
        private static void CopiarCampos(Type tipo, object de, object para)
        {
            foreach (FieldInfo f in tipo.GetFields(
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                // Shallow copy: reference-type values end up shared between both objects.
                f.SetValue(para, f.GetValue(de));
            }
        }
    }
}
