/*
 * Builds an equipment panel for a bot and keeps it up to date; the panel appears beside the
 * container window whenever the open container is a backpack of a bot owned by the local player. A
 * postfix on the GUI's container update clones the chest frame once (Criar) and then, on every
 * update, shows or hides the panel, refreshes the armor and weight badges, redraws the grid
 * through the game's unpatched UpdateGui, fills the two status boxes and repositions everything.
 * All state lives in static fields shared by these steps, so the panel, boxes, badges and status
 * rows are created once and reused on later openings. Other patches hide everything when the
 * inventory closes, refuse drops into panel slots that do not fit, send shift-clicked panel items
 * to the player, and replace the chest weight text with the bot's weight.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;
using JarvisCompanion.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JarvisCompanion
{
    // Monta, dentro do painel de inventário, um segundo quadro igual à nossa
    // mochila com o equipamento do bot (elmo, armas, luz, arco...). O jogador
    // arrasta os itens assim como faria no próprio boneco, e o painel vira o
    // lugar de ver tudo que está pendurado nele.
    internal static class PainelBot
    {
        /// <summary>
        /// The cloned frame; it is null until Criar runs, and Criar checks it so the clone is built
        /// only once. NovaCaixa, CriarSelo and Achatar parent their objects to its parent, so it
        /// must be set before any of them run.
        /// </summary>
        private static RectTransform _painel;
        /// <summary>
        /// The InventoryGrid found inside the clone; EhGradeDoPainel compares grids against it to
        /// tell the panel apart from every other grid.
        /// </summary>
        private static InventoryGrid _grade;
        /// <summary>
        /// The bot whose backpack is currently shown; Atualizar sets it, and every path that hides
        /// the panel resets it to null.
        /// </summary>
        private static BotBody _corpoAberto;

        /// <summary>
        /// Vertical step between status rows; each row is 24 tall, so consecutive rows are 3 units
        /// apart. A box's height is 2 * Margem + lines * AlturaLinha.
        /// </summary>
        private const float AlturaLinha = 27f;
        /// <summary>
        /// Inner padding of the status boxes on every side; it is also the left offset of the first
        /// badge from the panel's edge.
        /// </summary>
        private const float Margem = 14f;
        /// <summary>
        /// Horizontal gap between the columns of a status box, and between the two badges along the
        /// panel's top.
        /// </summary>
        private const float EntreColunas = 10f;

        /// <summary>
        /// The Unity objects of one status row, built by NovaLinha and kept in a pool so later
        /// redraws only change their values.
        /// </summary>
        private class LinhaUI
        {
            public GameObject Raiz;
            public Image Icone;
            public TMP_Text Texto;
            public Image FundoBarra;
            public Image Barra;
            /// <summary>
            /// The fill bar's RectTransform is cached because its width is rewritten on every
            /// redraw.
            /// </summary>
            public RectTransform BarraRT;
        }

        /// <summary>
        /// These lists are cleared and refilled on each redraw: s_linhas receives all rows from
        /// BotStatus, and DesenharColuna splits them into the main rows and the others.
        /// </summary>
        private static readonly List<BotStatus.LinhaStatus> s_linhas = new List<BotStatus.LinhaStatus>();
        /// <summary>
        /// Row pools for the main box and the side box. They only ever grow; rows beyond the
        /// current count are hidden, not destroyed.
        /// </summary>
        private static readonly List<LinhaUI> s_linhasUI = new List<LinhaUI>();
        private static readonly List<LinhaUI> s_linhasLateralUI = new List<LinhaUI>();
        private static readonly List<BotStatus.LinhaStatus> s_principais = new List<BotStatus.LinhaStatus>();
        private static readonly List<BotStatus.LinhaStatus> s_resto = new List<BotStatus.LinhaStatus>();

        // Status principal do bot numa caixa logo abaixo dos espaços de equipamento.
        private static RectTransform _coluna;

        // Caixa das linhas de status que não são principais: só aparece quando
        // tem o que mostrar.
        private static RectTransform _lateral;

        // Dois selos: o número da armadura e o do peso. Copiados dos que o jogo
        // já tem (a moldura, o ícone e a letra), então combinam com o tema; são
        // só esvaziados de tudo que não é enfeite. Se o jogo não tiver um
        // correspondente, cada selo é montado à mão.
        private static RectTransform _armadura;
        /// <summary>
        /// The text inside the armor badge, found after the copy is flattened; it stays null when
        /// the badge has no text.
        /// </summary>
        private static TMP_Text _armaduraTexto;
        private static RectTransform _peso;
        private static TMP_Text _pesoTexto;
        /// <summary>
        /// The chest weight text object, cloned by NovaLinha so status rows share its font and
        /// look; null means rows get a plain new TMP text.
        /// </summary>
        private static GameObject _modeloTexto;
        /// <summary>
        /// The sprite drawn next to the chest weight number, passed to BotStatus.Linhas for its
        /// rows.
        /// </summary>
        private static Sprite _iconePeso;

        /// <summary>
        /// Fixed width of the side box; with its single column each row is 300 - 2 * 14 = 272 wide.
        /// </summary>
        private const float LarguraLateral = 300f;

        /// <summary>
        /// Translucent green for the plate drawn beneath a reduced slot when no external
        /// reduced-slot icon is found.
        /// </summary>
        private static readonly Color CorReduzido = new Color(0.25f, 0.75f, 0.55f, 0.28f);
        /// <summary>
        /// Translucent grey tint given to the external reduced-slot icon when it is used.
        /// </summary>
        private static readonly Color CorIconeReduzido = new Color(0.5f, 0.5f, 0.5f, 0.3f);

        // Quais espaços da mochila do bot foram marcados como reduzidos — para
        // desmarcar depois, quando ela for fechada.
        private static readonly HashSet<InventoryElement> s_mexidos = new HashSet<InventoryElement>();
        /// <summary>
        /// True after a marking pass has run; it lets the close path return at once when nothing
        /// was marked.
        /// </summary>
        private static bool _reduzidosVisiveis;

        /// <summary>
        /// Shared scratch array for GetWorldCorners (0 bottom-left, 1 top-left, 2 top-right, 3
        /// bottom-right). Every call overwrites it, so each method reads the corners straight after
        /// filling them.
        /// </summary>
        private static readonly Vector3[] s_cantos = new Vector3[4];

        // O ícone de espaço reduzido do mod Extra Slots (quando instalado) e o
        // material original dos ícones, pra devolver ao desmarcar.
        private static bool _procurouIcone;
        private static Sprite _iconeReduzido;
        private static Material _materialIcone;

        /// <summary>
        /// Set after a drawing error is logged, so repeated failures on every frame produce a
        /// single log line.
        /// </summary>
        private static bool _avisouErroDesenho;

        /// <summary>
        /// The reverse patch gives a callable copy of the game's original InventoryGrid.UpdateGui,
        /// without any prefixes or postfixes, so the panel grid can be drawn with the game's own
        /// logic.
        /// </summary>
        [HarmonyPatch]
        private static class GradeOriginal
        {
            [HarmonyReversePatch(HarmonyReversePatchType.Original)]
            [HarmonyPatch(typeof(InventoryGrid), nameof(InventoryGrid.UpdateGui))]
            public static void UpdateGui(InventoryGrid instancia, Player player, ItemDrop.ItemData dragItem)
            {
                // O corpo é trocado pelo Harmony pelo do jogo.
            }
        }

        // Caixa nova com o mesmo fundo do painel (ou uma cor parecida),
        // escondida até ser usada.
        private static RectTransform NovaCaixa(string nome)
        {
            // The box is created under the panel's parent, so it is drawn in the same space as the
            // panel and can be placed in the parent's coordinates.
            GameObject caixa = new GameObject(nome, typeof(RectTransform), typeof(Image));
            RectTransform rt = caixa.GetComponent<RectTransform>();
            rt.SetParent(_painel.parent, false);
            // Both anchors are set to the same point, so the box keeps a fixed size instead of
            // stretching; the top-left pivot lets Posicionar align its top-left corner.
            rt.anchorMin = _painel.anchorMin;
            rt.anchorMax = _painel.anchorMin;
            rt.pivot = new Vector2(0f, 1f);
            // Height 100 is only a starting value; DesenharCaixa sets the real size from the
            // number of rows.
            rt.sizeDelta = new Vector2(_painel.rect.width, 100f);

            Image img = caixa.GetComponent<Image>();
            Image fundo = FundoDoPainel();
            if (fundo)
            {
                img.sprite = fundo.sprite;
                img.type = fundo.type;
                img.material = fundo.material;
                img.color = fundo.color;
                img.pixelsPerUnitMultiplier = fundo.pixelsPerUnitMultiplier;
            }
            else
            {
                // Fallback used when the panel has no sprite background: a dark, nearly opaque
                // brown.
                img.color = new Color(0.18f, 0.14f, 0.11f, 0.95f);
            }
            // Turned off so the box never catches clicks meant for the inventory underneath.
            img.raycastTarget = false;

            // Atualizar turns the boxes on only while a bot backpack is open.
            caixa.SetActive(false);
            return rt;
        }

        // As duas caixas de status e os dois selos (armadura e peso).
        private static void CriarColuna(InventoryGui gui)
        {
            _coluna = NovaCaixa("JarvisCompanion_Status");
            _lateral = NovaCaixa("JarvisCompanion_StatusLado");
            // Each badge receives the other number, so its template search stops before it reaches
            // a group that holds both armor and weight.
            _armadura = CriarSelo(gui.m_armor, gui.m_weight, "JarvisCompanion_Armadura", out _armaduraTexto);
            _peso = CriarSelo(gui.m_weight, gui.m_armor, "JarvisCompanion_Peso", out _pesoTexto);

            // O texto do peso do baú serve de modelo para as linhas de status, e
            // o ícone dele fica guardado pra usar nelas também.
            TMP_Text origemPeso = gui.m_containerWeight;
            // Without a template text, NovaLinha creates a plain TMP text; without an icon, the
            // sprite passed to the status rows is null.
            _modeloTexto = origemPeso ? origemPeso.gameObject : null;
            Image iconeJogo = origemPeso && origemPeso.transform.parent
                ? origemPeso.transform.parent.GetComponent<Image>()
                : null;
            _iconePeso = iconeJogo ? iconeJogo.sprite : null;
        }

        // Copia o selo do jogo que junta o ícone com o número e limpa da cópia
        // tudo que não é gráfico, de modo que sobra a moldura, o ícone e a
        // letra. Se não houver um desse, ícone e número são copiados soltos.
        private static RectTransform CriarSelo(TMP_Text origem, TMP_Text outro, string nome, out TMP_Text texto)
        {
            texto = null;
            if (!origem || !_painel)
            {
                return null;
            }

            // O pai mais próximo do número que tenha um ícone dentro, sem cercar
            // também o outro selo.
            GameObject modelo = null;
            // Walks up from the number's parent and stops at any non-RectTransform, any ancestor
            // wider or taller than 170, or one that also contains the other number. The first
            // remaining ancestor holding an icon is the template; for example, a 60x40 group with
            // a 32x32 icon beside the number would be chosen.
            for (Transform t = origem.transform.parent; t != null; t = t.parent)
            {
                RectTransform rt = t as RectTransform;
                if (!rt)
                {
                    break;
                }
                if (rt.rect.width > 170f
                    || rt.rect.height > 170f
                    || (outro && outro.transform.IsChildOf(t)))
                {
                    break;
                }
                if (IconeDentro(t, origem) != null)
                {
                    modelo = t.gameObject;
                    break;
                }
            }

            GameObject copia;
            if (modelo)
            {
                // Cloned under the panel's parent without keeping world position; Achatar then
                // reads each graphic's world placement from this copy.
                copia = UnityEngine.Object.Instantiate(modelo, _painel.parent, false);
                copia.name = nome;
            }
            else
            {
                copia = new GameObject(nome, typeof(RectTransform));
                copia.transform.SetParent(_painel.parent, false);
                // The bare root is put at the number's position, and the icon and number below are
                // cloned keeping their world positions, so the copy sits exactly where the
                // originals are.
                copia.transform.position = origem.transform.position;

                Image icone = IconePerto(origem, outro);
                if (icone)
                {
                    UnityEngine.Object.Instantiate(icone.gameObject, copia.transform, true);
                }
                UnityEngine.Object.Instantiate(origem.gameObject, copia.transform, true);
                if (!icone)
                {
                    Plugin.Log.LogWarning("[Painel] Não achei o ícone de " + nome + "; vai só o número.");
                }
            }

            // Só a aparência importa: tudo que é lógica sai da cópia.
            foreach (MonoBehaviour componente in copia.GetComponentsInChildren<MonoBehaviour>(true))
            {
                // Only Graphic and TMP_Text components stay. DestroyImmediate removes the rest at
                // once, so the searches just below no longer see them.
                if (!(componente is Graphic) && !(componente is TMP_Text))
                {
                    UnityEngine.Object.DestroyImmediate(componente);
                }
            }

            // After flattening, every visible graphic is a direct child of the new root, which is
            // what DeitarFundo relies on when it walks only the root's children.
            GameObject raiz = Achatar(copia, nome);

            foreach (Graphic g in raiz.GetComponentsInChildren<Graphic>(true))
            {
                // The badge is decoration only, so none of its graphics may catch clicks.
                g.raycastTarget = false;
            }

            // The first TMP text under the root is the number that Atualizar rewrites; it may be
            // null if the copy held none.
            texto = raiz.GetComponentInChildren<TMP_Text>(true);
            DeitarFundo(raiz, texto);
            // Atualizar shows the badge only while a bot backpack is open.
            raiz.SetActive(false);
            return raiz.GetComponent<RectTransform>();
        }

        // Tira os gráficos visíveis da cópia e os pendura numa raiz nova, cada
        // um no mesmo lugar, giro e escala em que estava; a cópia é destruída.
        private static GameObject Achatar(GameObject copia, string nome)
        {
            // Destroy at the end of Achatar is deferred, so the old copy is renamed to leave the
            // new root as the only object with this name until then.
            copia.name = nome + "_Velho";
            GameObject raiz = new GameObject(nome, typeof(RectTransform));
            raiz.transform.SetParent(_painel.parent, false);
            raiz.transform.position = copia.transform.position;

            List<Graphic> visiveis = new List<Graphic>();
            // Inactive children are included and then filtered below, because only graphics that
            // are enabled and not hidden by any ancestor up to the copy's root are kept.
            foreach (Graphic g in copia.GetComponentsInChildren<Graphic>(true))
            {
                if (!g.enabled)
                {
                    continue;
                }
                bool ativo = true;
                // Checks activeSelf on each object from the graphic up to and including the copy's
                // root; any inactive object on that path excludes the graphic.
                for (Transform t = g.transform; t != null; t = t.parent)
                {
                    if (!t.gameObject.activeSelf)
                    {
                        ativo = false;
                        break;
                    }
                    if (t == copia.transform)
                    {
                        break;
                    }
                }
                if (ativo)
                {
                    visiveis.Add(g);
                }
            }

            // Every center, size, rotation and scale is recorded before any reparenting, because
            // moving a graphic also moves any graphics nested under it, which would spoil readings
            // taken later.
            Vector3[] centros = new Vector3[visiveis.Count];
            Vector2[] tamanhos = new Vector2[visiveis.Count];
            Quaternion[] giros = new Quaternion[visiveis.Count];
            Vector3[] escalas = new Vector3[visiveis.Count];
            for (int i = 0; i < visiveis.Count; i++)
            {
                RectTransform rt = visiveis[i].rectTransform;
                // The world position of the rect's center is used, not transform.position, so that
                // pivots differing between graphics do not matter once every pivot is set to the
                // center.
                centros[i] = rt.TransformPoint(rt.rect.center);
                tamanhos[i] = rt.rect.size;
                giros[i] = rt.rotation;
                escalas[i] = rt.lossyScale;
            }

            Vector3 escalaRaiz = raiz.transform.lossyScale;
            for (int i = 0; i < visiveis.Count; i++)
            {
                RectTransform rt = visiveis[i].rectTransform;
                rt.SetParent(raiz.transform, false);
                Vector2 meio = new Vector2(0.5f, 0.5f);
                rt.pivot = meio;
                rt.anchorMin = rt.anchorMax = meio;
                rt.sizeDelta = tamanhos[i];
                rt.rotation = giros[i];
                // World scale is turned into a local scale under the root: a graphic with lossy
                // scale 0.8 under a root with 0.5 gets 1.6. A zero root scale falls back to 1,
                // avoiding a division by zero.
                rt.localScale = new Vector3(
                    escalaRaiz.x != 0f ? escalas[i].x / escalaRaiz.x : 1f,
                    escalaRaiz.y != 0f ? escalas[i].y / escalaRaiz.y : 1f,
                    1f);
                // The position is set last, after the pivot was centered, so the saved world
                // center lands exactly on the rect's middle.
                rt.position = centros[i];
            }

            // Destroy is deferred, so the old copy stays in the scene until the end of the frame.
            UnityEngine.Object.Destroy(copia);
            return raiz;
        }

        // Quando o maior fundo do selo é bem maior que o número e fica centrado
        // nele, o fundo é deitado: largura e altura trocadas e girado 90 graus.
        private static void DeitarFundo(GameObject raiz, TMP_Text texto)
        {
            // Picks the largest Image among the root's direct children by sizeDelta area; after
            // Achatar every anchor is centered, so sizeDelta equals the drawn size.
            Image fundo = null;
            float maior = 0f;
            foreach (Transform t in raiz.transform)
            {
                Image img = t.GetComponent<Image>();
                if (img)
                {
                    float area = img.rectTransform.sizeDelta.x * img.rectTransform.sizeDelta.y;
                    if (area > maior)
                    {
                        maior = area;
                        fundo = img;
                    }
                }
            }

            if (!fundo || !texto)
            {
                return;
            }

            RectTransform qf = fundo.rectTransform;
            RectTransform qt = texto.rectTransform;
            // The background must cover at least 1.5 times the text's area; for a 40x20 text (800)
            // it needs 1200 or more.
            if (maior < 1.5f * qt.sizeDelta.x * qt.sizeDelta.y)
            {
                return;
            }
            // Its center must lie within half of its longer side from the text's center; otherwise
            // it is left as it is.
            if (Vector2.Distance(qf.localPosition, qt.localPosition) > Mathf.Max(qf.sizeDelta.x, qf.sizeDelta.y) * 0.5f)
            {
                return;
            }

            // Swapping the sizes and then turning by 90 degrees keeps the on-screen footprint (a
            // 100x40 frame becomes 40x100 and, turned, covers 100x40 again) while the sprite's
            // artwork is turned a quarter turn.
            qf.sizeDelta = new Vector2(qf.sizeDelta.y, qf.sizeDelta.x);
            qf.localRotation = Quaternion.Euler(0f, 0f, 90f) * qf.localRotation;
        }

        // O primeiro ícone dentro de raiz: com sprite, fora do texto e do
        // tamanho de um ícone.
        private static Image IconeDentro(Transform raiz, TMP_Text texto)
        {
            // Images are taken in hierarchy order, inactive ones included. Anything under the text
            // is skipped, and each side must be between 8 and 90 to count as an icon; texto must
            // not be null.
            foreach (Image img in raiz.GetComponentsInChildren<Image>(true))
            {
                if (img.sprite && !img.transform.IsChildOf(texto.transform))
                {
                    Rect r = img.rectTransform.rect;
                    if (r.width >= 8f && r.width <= 90f && r.height >= 8f && r.height <= 90f)
                    {
                        return img;
                    }
                }
            }
            return null;
        }

        // O ícone com sprite mais perto do número, que não seja do outro selo.
        private static Image IconePerto(TMP_Text texto, TMP_Text outro)
        {
            // Only images under the number's own parent are considered.
            Transform raiz = texto.transform.parent;
            if (!raiz)
            {
                return null;
            }

            Image melhor = null;
            float melhorDistancia = float.MaxValue;
            // The text's center is converted into the parent's local space so that each distance
            // below is measured in one plane.
            Vector3 alvo = raiz.InverseTransformPoint(
                texto.rectTransform.TransformPoint(texto.rectTransform.rect.center));

            foreach (Image img in raiz.GetComponentsInChildren<Image>(true))
            {
                if (!img.sprite || img.transform.IsChildOf(texto.transform))
                {
                    continue;
                }
                // Images inside the other number, or enclosing it, belong to the other badge and
                // are skipped.
                if (outro && (img.transform.IsChildOf(outro.transform) || outro.transform.IsChildOf(img.transform)))
                {
                    continue;
                }

                Rect r = img.rectTransform.rect;
                if (r.width < 8f || r.width > 90f || r.height < 8f || r.height > 90f)
                {
                    continue;
                }

                float distancia = Vector2.Distance(
                    raiz.InverseTransformPoint(img.rectTransform.TransformPoint(r.center)), alvo);
                // The nearest qualifying image wins, but only when it is closer than 120 units;
                // otherwise null is returned and the badge gets only the number.
                if (distancia < 120f && distancia < melhorDistancia)
                {
                    melhorDistancia = distancia;
                    melhor = img;
                }
            }
            return melhor;
        }

        // Os limites de todos os gráficos do selo no plano do pai, lidos dos
        // cantos de verdade de cada um.
        private static void Limites(RectTransform selo, RectTransform pai, out Vector2 min, out Vector2 max)
        {
            // The bounds start inverted so the first corner sets them. If no graphic is found,
            // min.x stays above max.x and the badge's own position is used as a zero-size box.
            min = new Vector2(float.MaxValue, float.MaxValue);
            max = new Vector2(float.MinValue, float.MinValue);
            foreach (Graphic g in selo.GetComponentsInChildren<Graphic>(true))
            {
                g.rectTransform.GetWorldCorners(s_cantos);
                for (int i = 0; i < 4; i++)
                {
                    Vector2 p = pai.InverseTransformPoint(s_cantos[i]);
                    min = Vector2.Min(min, p);
                    max = Vector2.Max(max, p);
                }
            }
            if (min.x > max.x)
            {
                min = max = pai.InverseTransformPoint(selo.position);
            }
        }

        // Imagem de fundo do painel: a do próprio painel ou a maior com sprite
        // dentro dele.
        private static Image FundoDoPainel()
        {
            // A sprite on the panel itself is preferred; otherwise the child with the largest rect
            // area that has a sprite is used, and null if none has one.
            Image raiz = _painel.GetComponent<Image>();
            if (raiz && raiz.sprite)
            {
                return raiz;
            }
            Image melhor = null;
            float area = 0f;
            foreach (Image img in _painel.GetComponentsInChildren<Image>(true))
            {
                if (!img.sprite)
                {
                    continue;
                }
                Rect r = img.rectTransform.rect;
                if (r.width * r.height > area)
                {
                    area = r.width * r.height;
                    melhor = img;
                }
            }
            return melhor;
        }

        /// <summary>
        /// Builds a 24-tall row anchored at the box's top-left. The children are created in drawing
        /// order (dark bar background, colored fill, 24x24 icon at x 2, then the text on top), so
        /// later children are drawn above earlier ones.
        /// </summary>
        private static LinhaUI NovaLinha(int indice, RectTransform caixa)
        {
            GameObject raiz = new GameObject("Linha" + indice, typeof(RectTransform));
            RectTransform rt = raiz.GetComponent<RectTransform>();
            rt.SetParent(caixa, false);
            rt.anchorMin = new Vector2(0f, 1f);
            rt.anchorMax = new Vector2(0f, 1f);
            rt.pivot = new Vector2(0f, 1f);

            LinhaUI l = new LinhaUI { Raiz = raiz };

            l.FundoBarra = CriarImagem("FundoBarra", rt, new Color(0f, 0f, 0f, 0.45f));
            // The dark background fills the whole row; only the colored fill bar changes width.
            Esticar(l.FundoBarra.rectTransform, 0f, 0f);

            l.Barra = CriarImagem("Barra", rt, Color.red);
            l.BarraRT = l.Barra.rectTransform;
            // The fill is pinned to the left edge and stretched to full height; its sizeDelta.x
            // alone sets the width, and y 0 keeps the full height.
            l.BarraRT.anchorMin = new Vector2(0f, 0f);
            l.BarraRT.anchorMax = new Vector2(0f, 1f);
            l.BarraRT.pivot = new Vector2(0f, 0.5f);
            l.BarraRT.anchoredPosition = Vector2.zero;

            l.Icone = CriarImagem("Icone", rt, Color.white);
            RectTransform rtIcone = l.Icone.rectTransform;
            rtIcone.anchorMin = new Vector2(0f, 0.5f);
            rtIcone.anchorMax = new Vector2(0f, 0.5f);
            rtIcone.pivot = new Vector2(0f, 0.5f);
            rtIcone.sizeDelta = new Vector2(24f, 24f);
            rtIcone.anchoredPosition = new Vector2(2f, 0f);
            l.Icone.preserveAspect = true;

            // O texto é uma cópia do texto de peso do jogo (mesma fonte e
            // aparência), ou um novo quando não há modelo.
            GameObject txt;
            if (_modeloTexto)
            {
                txt = UnityEngine.Object.Instantiate(_modeloTexto, rt, false);
                txt.name = "Texto";
            }
            else
            {
                txt = new GameObject("Texto", typeof(RectTransform), typeof(TMPro.TextMeshProUGUI));
            }
            // A clone keeps the template's active state, so it is forced on in case the template
            // was hidden.
            txt.SetActive(true);
            // Os filhos que vieram junto com o modelo.
            foreach (Transform filho in txt.transform)
            {
                // Destroy is deferred, so these children disappear at the end of the frame.
                UnityEngine.Object.Destroy(filho.gameObject);
            }
            l.Texto = txt.GetComponent<TMP_Text>();
            // The text fills the row from 29 units after the left edge (past the icon) to 4 before
            // the right; DesenharCaixa moves the left edge to 6 when a row has no icon.
            Esticar(txt.GetComponent<RectTransform>(), 29f, 4f);
            l.Texto.enableAutoSizing = false;
            l.Texto.fontSize = 15f;
            l.Texto.alignment = TextAlignmentOptions.MidlineLeft;
            l.Texto.textWrappingMode = TMPro.TextWrappingModes.NoWrap;
            l.Texto.overflowMode = TMPro.TextOverflowModes.Truncate;
            l.Texto.richText = true;
            l.Texto.raycastTarget = false;

            return l;
        }

        /// <summary>
        /// Horizontal distance from rt's bottom-left corner to the panel's bottom-left corner, both
        /// measured in the panel's local space.
        /// </summary>
        private static float DistanciaDaEsquerda(RectTransform rt)
        {
            rt.GetWorldCorners(s_cantos);
            float x = _painel.InverseTransformPoint(s_cantos[0]).x;
            _painel.GetWorldCorners(s_cantos);
            return x - _painel.InverseTransformPoint(s_cantos[0]).x;
        }

        private static Image CriarImagem(string nome, RectTransform pai, Color cor)
        {
            GameObject go = new GameObject(nome, typeof(RectTransform), typeof(Image));
            go.GetComponent<RectTransform>().SetParent(pai, false);
            Image img = go.GetComponent<Image>();
            img.color = cor;
            img.raycastTarget = false;
            return img;
        }

        /// <summary>
        /// Stretches rt over its whole parent at full height, inset by the given amounts from the
        /// left and right edges.
        /// </summary>
        private static void Esticar(RectTransform rt, float esquerda, float direita)
        {
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.offsetMin = new Vector2(esquerda, 0f);
            rt.offsetMax = new Vector2(-direita, 0f);
        }

        /// <summary>
        /// Requires both boxes; before CriarColuna runs they are null and nothing is drawn.
        /// </summary>
        private static void DesenharColuna(BotStatus status)
        {
            if (_coluna == null || _lateral == null)
            {
                return;
            }

            if (status != null)
            {
                // BotStatus.Linhas receives the shared list and the weight sprite. With no status
                // the list is simply emptied, so both boxes shrink to one empty line.
                status.Linhas(s_linhas, _iconePeso);
            }
            else
            {
                s_linhas.Clear();
            }

            s_principais.Clear();
            s_resto.Clear();
            foreach (BotStatus.LinhaStatus linha in s_linhas)
            {
                (linha.Principal ? s_principais : s_resto).Add(linha);
            }

            // The main box matches the panel's width with two columns; the side box uses the fixed
            // width with one column.
            DesenharCaixa(_coluna, s_linhasUI, s_principais, _painel.rect.width, 2);
            DesenharCaixa(_lateral, s_linhasLateralUI, s_resto, LarguraLateral, 1);

            // The side box is toggled only when its state has to change, and is visible only while
            // there are non-main rows.
            if (_lateral.gameObject.activeSelf != s_resto.Count > 0)
            {
                _lateral.gameObject.SetActive(s_resto.Count > 0);
            }
        }

        private static void DesenharCaixa(RectTransform caixa, List<LinhaUI> linhasUI,
            List<BotStatus.LinhaStatus> dados, float larguraCaixa, int colunas)
        {
            // Width of one row; for a 400-wide box with 2 columns it is (400 - 28 - 10) / 2 = 181.
            float larguraLinha = (larguraCaixa - Margem * 2f - EntreColunas * (colunas - 1)) / colunas;
            // Ceiling division: 5 rows in 2 columns take 3 lines. The box is then 28 + 3 * 27 =
            // 109 tall, and with no rows it keeps one line's height, 55.
            int linhas = (dados.Count + colunas - 1) / colunas;
            caixa.sizeDelta = new Vector2(larguraCaixa, Margem * 2f + Mathf.Max(1, linhas) * AlturaLinha);

            for (int i = 0; i < dados.Count; i++)
            {
                // The pool grows on demand, and an entry whose root object was destroyed (which
                // compares as null in Unity) is rebuilt in place.
                if (i >= linhasUI.Count) linhasUI.Add(NovaLinha(i, caixa));
                if (linhasUI[i] == null || linhasUI[i].Raiz == null) linhasUI[i] = NovaLinha(i, caixa);

                LinhaUI l = linhasUI[i];
                BotStatus.LinhaStatus dado = dados[i];

                if (!l.Raiz.activeSelf) l.Raiz.SetActive(true);
                RectTransform rt = (RectTransform)l.Raiz.transform;
                rt.sizeDelta = new Vector2(larguraLinha, 24f);
                // Row i goes to column i % colunas and line i / colunas; with width 181 and 2
                // columns, row 3 sits at x = 14 + 191 = 205 and y = -14 - 27 = -41.
                rt.anchoredPosition = new Vector2(Margem + (i % colunas) * (larguraLinha + EntreColunas),
                    -Margem - (i / colunas) * AlturaLinha);

                l.Icone.enabled = dado.Icone != null;
                l.Icone.sprite = dado.Icone;
                l.Texto.text = dado.Texto;
                l.Texto.color = dado.CorTexto;
                // The text's left edge moves to 29 when an icon is shown and to 6 when there is
                // none.
                l.Texto.rectTransform.offsetMin = new Vector2(dado.Icone != null ? 29f : 6f, 0f);

                // A negative Barra value means the row has no bar. Otherwise the value is clamped
                // to 0..1, so 0.5 on a 181-wide row draws a 90.5-wide fill.
                bool barra = dado.Barra >= 0f;
                l.FundoBarra.enabled = barra;
                l.Barra.enabled = barra;
                if (barra)
                {
                    l.Barra.color = dado.CorBarra;
                    l.BarraRT.sizeDelta = new Vector2(larguraLinha * Mathf.Clamp01(dado.Barra), 0f);
                }
            }

            // Rows left over from an earlier, longer list are hidden so they can be reused later.
            for (int i = dados.Count; i < linhasUI.Count; i++)
            {
                if (linhasUI[i] != null && linhasUI[i].Raiz != null && linhasUI[i].Raiz.activeSelf)
                {
                    linhasUI[i].Raiz.SetActive(false);
                }
            }
        }

        public static bool EhGradeDoPainel(InventoryGrid g)
        {
            return g != null && g == _grade;
        }

        // O sprite do espaço reduzido, como o Extra Slots desenha: reaproveita o
        // dele (caso esteja instalado).
        private static Sprite IconeReduzidoDoExtraSlots()
        {
            // A sprite that was found is cached. A failed lookup clears the flag again, so the
            // reflection search repeats on later calls until the sprite appears.
            if (_procurouIcone)
            {
                return _iconeReduzido;
            }
            _procurouIcone = true;
            try
            {
                // The type and its static field are looked up by name through reflection; a
                // missing type or field, or any exception, counts as not found.
                Type tipo = AccessTools.TypeByName("ExtraSlots.EquipmentPanel");
                FieldInfo campo = tipo != null ? AccessTools.Field(tipo, "lightenedSlot") : null;
                _iconeReduzido = campo != null ? campo.GetValue(null) as Sprite : null;
            }
            catch
            {
                _iconeReduzido = null;
            }
            if (_iconeReduzido == null)
            {
                _procurouIcone = false; // não achou; tenta de novo depois
            }
            return _iconeReduzido;
        }

        // O texto do mod Extra Slots quando estiver instalado (a chave dele), a
        // reserva traduzida aqui quando não estiver.
        private static string Traduzir(string chave, string reserva, params string[] args)
        {
            // The key is localized with the arguments. An empty result, or one that still contains
            // the key prefix (meaning no translation exists), falls back to the text passed in.
            string resultado = Localization.instance.Localize(chave, args);
            return !string.IsNullOrEmpty(resultado) && !resultado.Contains("exsl_") ? resultado : reserva;
        }

        // Marca na mochila do bot os espaços das linhas de peso reduzido (pela
        // config do plugin) e desmarca quando ela é fechada.
        private static void MarcarEspacosReduzidos(InventoryGui gui, bool mochilaDoBotAberta)
        {
            // The grid here is the game's container grid, which shows the open bot backpack, not
            // the panel's own grid.
            InventoryGrid grade = gui ? gui.m_containerGrid : null;
            Inventory painel = grade ? grade.m_inventory : null;

            if (!mochilaDoBotAberta && !_reduzidosVisiveis)
            {
                return; // nada a desfazer
            }

            if (!mochilaDoBotAberta)
            {
                // Desfaz a marcação: o material, a escala e o realce.
                foreach (InventoryElement el in s_mexidos)
                {
                    // Slots destroyed since they were marked compare as null in Unity and are
                    // skipped.
                    if (el == null)
                    {
                        continue;
                    }
                    if (_materialIcone)
                    {
                        el.m_icon.material = _materialIcone;
                    }
                    el.m_icon.transform.localScale = Vector3.one;
                    Transform placa = el.transform.Find("JarvisCompanion_Reduzido");
                    if (placa)
                    {
                        placa.gameObject.SetActive(false);
                    }
                    if (!el.m_used)
                    {
                        el.m_icon.enabled = false;
                        el.m_tooltip.m_topic = "";
                        el.m_tooltip.m_text = "";
                    }
                }
                s_mexidos.Clear();
                _reduzidosVisiveis = false;
                return;
            }

            // Marking needs both the grid and its inventory; without them nothing is marked, and
            // _reduzidosVisiveis keeps its previous value.
            if (grade == null || painel == null)
            {
                return;
            }

            Sprite iconeReduzido = IconeReduzidoDoExtraSlots();
            int largura = painel.GetWidth();
            int altura = painel.GetHeight();
            // The number of reduced rows comes from the plugin's config;
            // PesoReduzido.LinhaReduzida decides from it which row indexes are reduced.
            int linhas = Plugin.LinhasPesoReduzido.Value;

            // Nome e descrição do tooltip dos espaços reduzidos. Com o Extra
            // Slots, as chaves do mod.
            string pct = string.Format("{0}%", Mathf.RoundToInt(Mathf.Clamp(Plugin.ReducaoPeso.Value, 0f, 100f)));
            string nome = Traduzir("$exsl_slot_lightened", Tr.T("Slot reduzido"));
            string descr = Traduzir("$exsl_slot_lightened_desc", Tr.T("Peso do item reduzido em {0}", pct), pct);

            for (int linha = 0; linha < altura; linha++)
            {
                for (int x = 0; x < largura; x++)
                {
                    InventoryElement el = grade.GetElement(x, linha, largura);
                    if (el == null)
                    {
                        continue;
                    }

                    // Reduction depends only on the row index, the grid height and the configured
                    // number of rows, so every slot in a row is treated alike.
                    bool reduzido = PesoReduzido.LinhaReduzida(linha, altura, linhas);

                    // Só toca no que lhe é: os espaços reduzidos, ou os que já
                    // mexeu na última vez que a mochila esteve aberta.
                    if (!reduzido && !s_mexidos.Contains(el))
                    {
                        continue;
                    }
                    // A slot stays in the set until the backpack closes, so a row that stops being
                    // reduced while open is still revisited and reset on later passes.
                    s_mexidos.Add(el);

                    // O material do jogo, guardado uma vez pra devolver ao desmarcar.
                    if (_materialIcone == null && el.m_icon.material != null)
                    {
                        _materialIcone = el.m_icon.material;
                    }

                    // A slot that is not reduced, or that holds an item, gets the normal material
                    // and scale, so a stored item never shows the reduced look.
                    if (!reduzido || el.m_used)
                    {
                        // Livre de verdade, ou guardando algo: fica como o resto
                        // da grade.
                        if (_materialIcone)
                        {
                            el.m_icon.material = _materialIcone;
                        }
                        el.m_icon.transform.localScale = Vector3.one;
                    }
                    else
                    {
                        // Com o Extra Slots, o ícone de espaço reduzido dele, sem
                        // o material do jogo, menor e com o tooltip.
                        if (iconeReduzido != null)
                        {
                            el.m_icon.enabled = true;
                            el.m_icon.material = null;
                            el.m_icon.sprite = iconeReduzido;
                            el.m_icon.color = CorIconeReduzido;
                            // The reduced icon is drawn at 70% of the slot icon's size.
                            el.m_icon.transform.localScale = Vector3.one * 0.7f; // ícone menor
                            el.m_tooltip.Set(nome, descr, grade.m_tooltipAnchor);
                        }
                    }

                    // Sem o Extra Slots, um realce verde claro por baixo do
                    // espaço reduzido.
                    Transform placa = el.transform.Find("JarvisCompanion_Reduzido");
                    // The green plate is used only for reduced slots when no external icon was
                    // found; otherwise an existing plate is turned off.
                    bool verde = reduzido && iconeReduzido == null;
                    if (placa == null && verde)
                    {
                        GameObject obj = new GameObject("JarvisCompanion_Reduzido", typeof(RectTransform), typeof(Image));
                        RectTransform rt = obj.GetComponent<RectTransform>();
                        rt.SetParent(el.transform, false);
                        // As the first sibling, the plate is drawn beneath all of the slot's other
                        // graphics.
                        rt.SetAsFirstSibling();
                        rt.anchorMin = Vector2.zero;
                        rt.anchorMax = Vector2.one;
                        rt.offsetMin = new Vector2(2f, 2f);
                        rt.offsetMax = new Vector2(-2f, -2f);
                        Image img = obj.GetComponent<Image>();
                        img.color = CorReduzido;
                        img.raycastTarget = false;
                        placa = obj.transform;
                    }
                    // The plate is toggled only when its state has to change.
                    if (placa && placa.gameObject.activeSelf != verde)
                    {
                        placa.gameObject.SetActive(verde);
                    }
                }
            }

            // Marks that a marking pass has run, so the close path knows there is something to
            // undo.
            _reduzidosVisiveis = true;
        }

        // Copia o quadro do baú do jogo para servir de painel de equipamento:
        // tira componentes de outros mods, esvazia a grade, esconde botões e o
        // peso, troca o título e liga a grade aos mesmos eventos do inventário.
        private static void Criar(InventoryGui gui)
        {
            // Requires the game's container frame; the _painel check makes creation happen only
            // once.
            RectTransform original = gui.m_container;
            if (!original || _painel)
            {
                return;
            }

            // The pools and the marked set are reset because anything in them refers to objects
            // from before this panel.
            s_linhasUI.Clear();
            s_linhasLateralUI.Clear();
            s_mexidos.Clear();
            _reduzidosVisiveis = false;
            _materialIcone = null;

            // The clone keeps the original's parent, so it shares the chest frame's canvas and
            // coordinate space.
            GameObject copia = UnityEngine.Object.Instantiate(original.gameObject, original.parent, false);
            copia.name = "JarvisCompanion_PainelEquipamento";
            _painel = copia.GetComponent<RectTransform>();

            // Na cópia ficam só os componentes do jogo e da Unity.
            foreach (MonoBehaviour componente in copia.GetComponentsInChildren<MonoBehaviour>(true))
            {
                // Components are kept only when their assembly is Unity's or one of the game's
                // listed assemblies; everything else is destroyed at once, before the searches
                // below run.
                string assembly = componente.GetType().Assembly.GetName().Name;
                bool doJogo = assembly.StartsWith("UnityEngine")
                    || assembly.StartsWith("Unity.")
                    || assembly == "assembly_valheim"
                    || assembly == "assembly_guiutils"
                    || assembly == "assembly_utils"
                    || assembly == "gui_framework"
                    || assembly == "Assembly-CSharp";
                if (!doJogo)
                {
                    UnityEngine.Object.DestroyImmediate(componente);
                }
            }

            _grade = copia.GetComponentInChildren<InventoryGrid>(true);
            if (_grade && _grade.m_gridRoot)
            {
                // The loop runs backwards because DestroyImmediate removes each child right away,
                // which shifts the indexes of the ones after it.
                for (int i = _grade.m_gridRoot.childCount - 1; i >= 0; i--)
                {
                    UnityEngine.Object.DestroyImmediate(_grade.m_gridRoot.GetChild(i).gameObject);
                }
            }
            if (_grade)
            {
                // The element list is emptied to match the destroyed children, and the stored size
                // is set to -1, a value no inventory has.
                _grade.m_elements.Clear();
                _grade.m_width = -1;
                _grade.m_height = -1;
            }

            // All buttons in the clone are hidden; the copied chest buttons have no role on the
            // panel.
            foreach (Button botao in copia.GetComponentsInChildren<Button>(true))
            {
                botao.gameObject.SetActive(false);
            }

            TMP_Text nomeOriginal = gui.m_containerName;
            TMP_Text pesoOriginal = gui.m_containerWeight;
            // The name and weight texts are looked up in the clone by following the same name path
            // they have in the original.
            Transform titulo = Correspondente(original, nomeOriginal ? nomeOriginal.transform : null, _painel);
            Transform peso = Correspondente(original, pesoOriginal ? pesoOriginal.transform : null, _painel);
            if (peso)
            {
                peso.gameObject.SetActive(false);
            }
            Transform grupoPeso = peso ? peso.parent : null;
            // The weight's parent group is also hidden, unless it is the panel itself or contains
            // the grid.
            if (grupoPeso && grupoPeso != _painel && grupoPeso.GetComponentInChildren<InventoryGrid>(true) == null)
            {
                grupoPeso.gameObject.SetActive(false);
            }
            if (titulo)
            {
                titulo.gameObject.SetActive(true);
                TMP_Text textoTitulo = titulo.GetComponent<TMP_Text>();
                if (textoTitulo)
                {
                    textoTitulo.text = Tr.T("Equipamento");
                }
            }

            if (_grade)
            {
                // The grid uses the same callbacks as the game's grids, so selecting, releasing,
                // hovering and dragging behave as in the inventory; right-click is made a no-op.
                _grade.m_onSelected = gui.OnSelectedItem;
                _grade.m_onReleased = gui.OnReleasedItem;
                _grade.m_onEnter = gui.OnEnterElement;
                _grade.OnSetTouchSelection = gui.SetTouchSelection;
                _grade.CanDropDragOntoItem = gui.CanDropDragOntoItem;
                _grade.m_onRightClick = (g, item, pos) => { };
            }

            // Element spacing, or 70 when there is no grid. The panel is three spacings narrower
            // and one spacing taller than the chest frame; with spacing 70 a 600-wide frame gives
            // 390.
            float espaco = _grade ? _grade.m_elementSpace : 70f;
            _painel.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, original.rect.width - 3f * espaco);
            _painel.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, original.rect.height + 1f * espaco);

            // CriarColuna must come after _painel is set, because NovaCaixa reads its parent,
            // anchors and width.
            CriarColuna(gui);
            Posicionar(original);
            // The panel starts hidden; Atualizar shows it when a bot backpack is open.
            copia.SetActive(false);
            Plugin.Log.LogInfo("Painel de equipamento do bot criado.");
        }

        // Põe o painel à direita do quadro do baú (e de tudo que sai dele),
        // alinhado pelo topo; a caixa de status logo abaixo, os selos em fila
        // no topo do painel, e a lateral à direita dele ou, sem espaço na tela,
        // abaixo da caixa de status.
        private static void Posicionar(RectTransform original)
        {
            RectTransform pai = original.parent as RectTransform;
            if (pai == null)
            {
                return;
            }

            original.GetWorldCorners(s_cantos);
            // The top y and right x of the chest frame, in its parent's space.
            float topo = pai.InverseTransformPoint(s_cantos[1]).y;
            float direita = pai.InverseTransformPoint(s_cantos[2]).x;
            float limite = direita;
            // Active descendants can extend past the frame's edge, so the right limit is pushed
            // past anything they draw.
            foreach (RectTransform filho in original.GetComponentsInChildren<RectTransform>(false))
            {
                if (filho == original || !filho.gameObject.activeInHierarchy)
                {
                    continue;
                }
                filho.GetWorldCorners(s_cantos);
                limite = Mathf.Max(limite, pai.InverseTransformPoint(s_cantos[2]).x);
            }
            // The limit is at least 140 past the frame's right edge, plus 12 and the configured
            // extra spacing.
            limite = Mathf.Max(limite, direita + 140f);
            limite += 12f + Plugin.PainelEspacoExtra.Value;

            _painel.GetWorldCorners(s_cantos);
            Vector3 cantoPainel = pai.InverseTransformPoint(s_cantos[1]);
            // Moves the panel so its top-left corner sits at (limite, topo), level with the chest
            // frame's top.
            _painel.localPosition += new Vector3(limite - cantoPainel.x, topo - cantoPainel.y, 0f);

            if (_coluna)
            {
                _painel.GetWorldCorners(s_cantos);
                Vector3 baixoPainel = pai.InverseTransformPoint(s_cantos[0]);
                _coluna.GetWorldCorners(s_cantos);
                Vector3 topoColuna = pai.InverseTransformPoint(s_cantos[1]);
                // The main status box's top-left is moved to 6 units below the panel's bottom-left
                // corner.
                _coluna.localPosition += new Vector3(baixoPainel.x - topoColuna.x, baixoPainel.y - 6f - topoColuna.y, 0f);
            }

            _painel.GetWorldCorners(s_cantos);
            Vector3 topoPainel = pai.InverseTransformPoint(s_cantos[1]);
            float x = topoPainel.x + Margem;
            // Badges are placed left to right from the panel's left edge plus the margin.
            foreach (RectTransform selo in new[] { _armadura, _peso })
            {
                if (!selo)
                {
                    continue;
                }
                // A badge placed after the panel is moved to the panel's index, which puts it just
                // before the panel in drawing order, so the panel is drawn over it.
                if (selo.GetSiblingIndex() > _painel.GetSiblingIndex())
                {
                    selo.SetSiblingIndex(_painel.GetSiblingIndex());
                }
                Vector2 min, max;
                Limites(selo, pai, out min, out max);
                // The badge's lower-left bound is moved to (x, panel top - 6), so it sits above
                // the panel and reaches 6 units down over its top edge.
                selo.localPosition += new Vector3(x - min.x, topoPainel.y - 6f - min.y, 0f);
                // The next badge starts after this badge's measured width plus the column gap.
                x += max.x - min.x + EntreColunas;
            }

            if (_lateral)
            {
                _painel.GetWorldCorners(s_cantos);
                Vector3 direitaPainel = pai.InverseTransformPoint(s_cantos[2]);
                Canvas canvas = _painel.GetComponentInParent<Canvas>();
                RectTransform tela = canvas ? canvas.rootCanvas.transform as RectTransform : pai;
                (tela ? tela : pai).GetWorldCorners(s_cantos);
                float fimTela = pai.InverseTransformPoint(s_cantos[2]).x;

                Vector3 destino;
                // The side box goes to the right of the panel when it fits with 8 units of margin
                // on both sides; for a panel ending at 900, a 300-wide box and a screen edge at
                // 1280, 1208 <= 1272 fits. Otherwise it goes 6 units below the main box.
                if (direitaPainel.x + 8f + _lateral.rect.width <= fimTela - 8f)
                {
                    destino = new Vector3(direitaPainel.x + 8f, direitaPainel.y, 0f);
                }
                else
                {
                    _coluna.GetWorldCorners(s_cantos);
                    Vector3 baixoColuna = pai.InverseTransformPoint(s_cantos[0]);
                    destino = new Vector3(baixoColuna.x, baixoColuna.y - 6f, 0f);
                }

                _lateral.GetWorldCorners(s_cantos);
                Vector3 topoLateral = pai.InverseTransformPoint(s_cantos[1]);
                // Moves the side box so its top-left corner lands on the chosen spot.
                _lateral.localPosition += new Vector3(destino.x - topoLateral.x, destino.y - topoLateral.y, 0f);
            }
        }

        // O objeto da cópia que corresponde a alvo no original, achado pelo
        // caminho de nomes a partir da raiz.
        private static Transform Correspondente(Transform raizOriginal, Transform alvo, Transform raizCopia)
        {
            if (alvo == null)
            {
                return null;
            }
            string caminho = "";
            // Builds the name path from the target up to, but not including, the original root,
            // such as "Top/Weight/Text". The same path is then looked up under the clone's root.
            for (Transform t = alvo; t != null && t != raizOriginal; t = t.parent)
            {
                caminho = t.name + (caminho.Length > 0 ? "/" + caminho : "");
            }
            // A target outside the original root yields null; a target that is the root itself
            // gives an empty path and maps to the clone's root.
            if (!alvo.IsChildOf(raizOriginal))
            {
                return null;
            }
            return caminho.Length != 0 ? raizCopia.Find(caminho) : raizCopia;
        }

        // Mostra o painel enquanto a mochila aberta for de um bot do jogador
        // local, e esconde tudo quando não for.
        private static void Atualizar(InventoryGui gui)
        {
            // The panel is created on the first update, when the inventory GUI's fields are
            // available.
            if (!_painel)
            {
                Criar(gui);
            }
            if (!_painel || !_grade)
            {
                return;
            }

            BotBody corpo = null;
            // The panel is shown only while the GUI's animator reports it visible, a container is
            // open, that container is a bot backpack, and the bot belongs to the local player.
            if (gui.m_animator.GetBool("visible") && gui.m_currentContainer && BotBody.EhMochilaDeBot(gui.m_currentContainer))
            {
                corpo = gui.m_currentContainer.GetComponentInParent<BotBody>();
                if (corpo && !corpo.EhDoJogadorLocal)
                {
                    corpo = null;
                }
            }

            // Without a valid bot and inventory, every piece is hidden (each toggled only when
            // needed), reduced slots are unmarked and the open bot is cleared.
            if (corpo == null || corpo.Inventario == null)
            {
                if (_painel.gameObject.activeSelf)
                {
                    _painel.gameObject.SetActive(false);
                }
                if (_coluna && _coluna.gameObject.activeSelf)
                {
                    _coluna.gameObject.SetActive(false);
                }
                if (_lateral && _lateral.gameObject.activeSelf)
                {
                    _lateral.gameObject.SetActive(false);
                }
                if (_armadura && _armadura.gameObject.activeSelf)
                {
                    _armadura.gameObject.SetActive(false);
                }
                if (_peso && _peso.gameObject.activeSelf)
                {
                    _peso.gameObject.SetActive(false);
                }
                MarcarEspacosReduzidos(gui, false);
                _corpoAberto = null;
                return;
            }

            if (!_painel.gameObject.activeSelf)
            {
                _painel.gameObject.SetActive(true);
            }
            if (_coluna && !_coluna.gameObject.activeSelf)
            {
                _coluna.gameObject.SetActive(true);
            }
            _corpoAberto = corpo;

            if (_armadura)
            {
                if (!_armadura.gameObject.activeSelf)
                {
                    _armadura.gameObject.SetActive(true);
                }
                if (_armaduraTexto && corpo.Humanoid)
                {
                    // The armor total is rounded down before it is shown: 23.7 becomes "23".
                    _armaduraTexto.text = Mathf.FloorToInt(ArmaduraBot.Total(corpo.Humanoid)).ToString();
                }
            }

            if (_peso && corpo.Status != null)
            {
                if (!_peso.gameObject.activeSelf)
                {
                    _peso.gameObject.SetActive(true);
                }
                if (_pesoTexto)
                {
                    // Weights are rounded up (12.2 becomes 13), and the current weight turns red
                    // while the bot is heavy.
                    int peso = Mathf.CeilToInt(corpo.Status.Peso);
                    int pesoMax = Mathf.CeilToInt(corpo.Status.PesoMax);
                    _pesoTexto.text = corpo.Status.Pesado
                        ? string.Format("<color=red>{0}</color>/{1}", peso, pesoMax)
                        : string.Format("{0}/{1}", peso, pesoMax);
                }
            }

            // Runs every update: the grid is drawn first, then the status boxes are refilled, then
            // everything is repositioned because the box heights may have changed, and finally the
            // backpack slots are marked.
            DesenharGrade(corpo.Inventario, gui.m_dragItem);
            DesenharColuna(corpo.Status);
            Posicionar(gui.m_container);
            MarcarEspacosReduzidos(gui, true);
        }

        // Desenha a grade do painel com o código original do jogo; um erro é
        // avisado só uma vez até o desenho voltar a dar certo.
        private static void DesenharGrade(Inventory painel, ItemDrop.ItemData itemArrastado)
        {
            // The grid is pointed at the bot's inventory before drawing; the original UpdateGui is
            // called with no player.
            _grade.m_inventory = painel;
            try
            {
                GradeOriginal.UpdateGui(_grade, null, itemArrastado);
                // A successful draw clears the flag, so the next failure is logged again.
                _avisouErroDesenho = false;
            }
            catch (Exception e)
            {
                if (!_avisouErroDesenho)
                {
                    Plugin.Log.LogError("Erro ao desenhar o painel do bot: " + e);
                }
                _avisouErroDesenho = true;
            }
            // Equipped marks and slot labels are applied after the game's drawing, which would
            // otherwise leave them as it set them.
            MarcarVestidos(_grade);
            DesenharRotulos(_grade);
        }

        // A marca de "equipado" de cada espaço segue o item que está nele.
        public static void MarcarVestidos(InventoryGrid grade)
        {
            // Works only on bot inventories; any other grid is left untouched.
            Inventory inventario = grade.m_inventory;
            if (inventario == null || !BotBody.EhInventarioDeBot(inventario))
            {
                return;
            }
            int largura = inventario.GetWidth();
            foreach (ItemDrop.ItemData item in inventario.GetAllItems())
            {
                // The element is looked up at the item's grid position, using the inventory's
                // width to index into the grid.
                InventoryElement el = grade.GetElement(item.m_gridPos.x, item.m_gridPos.y, largura);
                if (el != null && el.m_equiped)
                {
                    el.m_equiped.enabled = item.m_equipped;
                }
            }
        }

        // Esconde os espaços que não existem no layout e escreve o nome do
        // espaço nos que estão vazios.
        private static void DesenharRotulos(InventoryGrid grade)
        {
            Inventory inventario = grade.m_inventory;
            if (inventario == null)
            {
                return;
            }
            // The loop covers the layout's dimensions; positions without an element are skipped.
            for (int x = 0; x < PainelLayout.Largura; x++)
            {
                for (int y = 0; y < PainelLayout.Altura; y++)
                {
                    InventoryElement el = grade.GetElement(x, y, inventario.GetWidth());
                    if (el == null)
                    {
                        continue;
                    }

                    Espaco espaco = PainelLayout.EspacoEm(x, y);
                    // Positions with no slot role in the layout are hidden completely.
                    if (espaco == Espaco.Nenhum)
                    {
                        if (el.gameObject.activeSelf)
                        {
                            el.gameObject.SetActive(false);
                        }
                        continue;
                    }

                    TMP_Text rotulo = Rotulo(el);
                    if (rotulo == null)
                    {
                        continue;
                    }
                    // The label is shown only while the slot is empty, so it never covers an item.
                    bool vazio = inventario.GetItemAt(x, y) == null;
                    if (rotulo.gameObject.activeSelf != vazio)
                    {
                        rotulo.gameObject.SetActive(vazio);
                    }
                    if (vazio)
                    {
                        rotulo.text = PainelLayout.Rotulo(espaco);
                    }
                }
            }
        }

        // O texto do nome do espaço, copiado do texto de quantidade do espaço
        // na primeira vez.
        private static TMP_Text Rotulo(InventoryElement el)
        {
            // A label created on an earlier draw is reused instead of cloned again.
            Transform existente = el.transform.Find("JarvisCompanion_Rotulo");
            if (existente)
            {
                return existente.GetComponent<TMP_Text>();
            }
            if (el.m_amount == null)
            {
                return null;
            }

            // The slot's amount text is cloned into the same parent so it has the same font, then
            // stretched over the whole slot and centered in faint white.
            GameObject obj = UnityEngine.Object.Instantiate(el.m_amount.gameObject, el.m_amount.transform.parent, false);
            obj.name = "JarvisCompanion_Rotulo";
            TMP_Text texto = obj.GetComponent<TMP_Text>();
            RectTransform rt = obj.GetComponent<RectTransform>();
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.offsetMin = Vector2.zero;
            rt.offsetMax = Vector2.zero;
            texto.enabled = true;
            texto.enableAutoSizing = false;
            texto.fontSize = 13f;
            texto.alignment = TextAlignmentOptions.Center;
            texto.color = new Color(1f, 1f, 1f, 0.45f);
            texto.raycastTarget = false;
            return texto;
        }

        [HarmonyPatch(typeof(InventoryGui), nameof(InventoryGui.UpdateContainer))]
        private static class InventoryGui_UpdateContainer
        {
            [HarmonyPostfix]
            private static void Postfix(InventoryGui __instance)
            {
                // Exceptions are caught and logged every time, so an error in the panel does not
                // stop the game's container update.
                try
                {
                    Atualizar(__instance);
                }
                catch (Exception e)
                {
                    Plugin.Log.LogError("Erro no painel do bot: " + e);
                }
            }
        }

        // Com a mochila do bot aberta, o selo de peso do baú é escondido e o
        // texto de peso mostra o peso do bot (vermelho quando pesado).
        [HarmonyPatch(typeof(InventoryGui), nameof(InventoryGui.UpdateContainerWeight))]
        private static class InventoryGui_UpdateContainerWeight
        {
            [HarmonyPostfix]
            private static void Postfix(InventoryGui __instance)
            {
                Container aberto = __instance.m_currentContainer;
                // Runs on every weight update, hiding the chest badge while a bot backpack is open
                // and restoring it otherwise.
                EsconderPesoDoBau(__instance, aberto && BotBody.EhMochilaDeBot(aberto));
                if (!aberto || !BotBody.EhMochilaDeBot(aberto) || !__instance.m_containerWeight)
                {
                    return;
                }
                BotBody corpo = aberto.GetComponentInParent<BotBody>();
                BotStatus status = corpo ? corpo.Status : null;
                // An inactive or missing status leaves the game's weight text as it is.
                if (status == null || !status.Ativo)
                {
                    return;
                }
                // The container weight text shows the bot's weight, rounded up, in light red while
                // the bot is heavy.
                __instance.m_containerWeight.text = status.Pesado
                    ? string.Format("<color=#ff6060>{0}/{1}</color>", Mathf.CeilToInt(status.Peso), Mathf.CeilToInt(status.PesoMax))
                    : string.Format("{0}/{1}", Mathf.CeilToInt(status.Peso), Mathf.CeilToInt(status.PesoMax));
            }
        }

        // Ao fechar o inventário, esconde o painel, as caixas e os selos e
        // desmarca os espaços reduzidos.
        [HarmonyPatch(typeof(InventoryGui), nameof(InventoryGui.Hide))]
        private static class InventoryGui_Hide
        {
            [HarmonyPostfix]
            private static void Postfix()
            {
                // Runs whenever the inventory closes, whether or not the panel was shown.
                if (_painel)
                {
                    _painel.gameObject.SetActive(false);
                }
                if (_coluna)
                {
                    _coluna.gameObject.SetActive(false);
                }
                if (_lateral)
                {
                    _lateral.gameObject.SetActive(false);
                }
                if (_armadura)
                {
                    _armadura.gameObject.SetActive(false);
                }
                if (_peso)
                {
                    _peso.gameObject.SetActive(false);
                }
                // Only the unmarking path runs here, and it does not need the GUI's grid.
                MarcarEspacosReduzidos(InventoryGui.instance, false);
                _corpoAberto = null;
            }
        }

        // No painel cada espaço só aceita o item que lhe cabe; numa troca
        // vinda do painel, o outro item também precisa caber no espaço de origem.
        [HarmonyPatch(typeof(InventoryGrid), nameof(InventoryGrid.DropItem))]
        private static class InventoryGrid_DropItem
        {
            [HarmonyPrefix]
            private static bool Prefix(InventoryGrid __instance, Inventory fromInventory,
                ItemDrop.ItemData item, int amount, Vector2i pos, ref bool __result)
            {
                // __instance is the grid receiving the drop, so its inventory is the destination;
                // fromInventory is the source.
                Inventory painel = __instance.m_inventory;
                bool eDoPainel = BotBody.EhInventarioDeBot(painel);
                bool eDaGradeDoPainel = BotBody.EhInventarioDeBot(fromInventory);
                // Drops that involve no bot inventory on either side run the game's code
                // unchanged.
                if (!eDoPainel && !eDaGradeDoPainel)
                {
                    return true; // a mochila do jogador, sem interferir
                }

                // A drop into the panel must suit the target slot; otherwise the player gets a
                // message and the drop is refused.
                if (eDoPainel && !BotEquipamento.Permitido(pos.x, pos.y, item))
                {
                    Avisar(Tr.T("Isso não vai no espaço \"{0}\"", PainelLayout.Rotulo(PainelLayout.EspacoEm(pos.x, pos.y))));
                    __result = false;
                    return false;
                }

                ItemDrop.ItemData noDestino = painel.GetItemAt(pos.x, pos.y);
                // It counts as a swap when the target holds another item that differs by name, by
                // quality (for items that can have more than one level), or that cannot stack, and
                // the whole stack is being moved; dragging a sword onto a slot holding a helmet is
                // one.
                bool troca = noDestino != null && noDestino != item
                    && (noDestino.m_shared.m_name != item.m_shared.m_name
                        || (item.m_shared.m_maxQuality > 1 && noDestino.m_quality != item.m_quality)
                        || noDestino.m_shared.m_maxStackSize == 1)
                    && item.m_stack == amount;
                // In a swap from the panel, the displaced item goes to the dragged item's old
                // position, so that slot must accept it.
                if (troca && eDaGradeDoPainel && !BotEquipamento.Permitido(item.m_gridPos.x, item.m_gridPos.y, noDestino))
                {
                    Avisar(Tr.T("Não dá pra trocar: o outro item não vai nesse espaço do painel"));
                    __result = false;
                    return false;
                }
                // O resto do DropItem é o do jogo.

                return true;
            }
        }

        // Shift+clique num item do painel o devolve à mochila do jogador.
        [HarmonyPatch(typeof(InventoryGui), nameof(InventoryGui.OnSelectedItem))]
        private static class InventoryGui_OnSelectedItem
        {
            [HarmonyPrefix]
            private static bool Prefix(InventoryGui __instance, InventoryGrid grid, ItemDrop.ItemData item, InventoryGrid.Modifier mod)
            {
                // Only a Move-modifier click on a panel item with nothing being dragged is handled
                // here; every other click runs the game's code.
                if (!EhGradeDoPainel(grid) || __instance.m_dragGo || item == null || mod != InventoryGrid.Modifier.Move)
                {
                    return true;
                }
                Player jogador = Player.m_localPlayer;
                if (jogador == null)
                {
                    // Without a local player the click is swallowed and the game's handler does
                    // not run.
                    return false;
                }
                Inventory painel = grid.GetInventory();
                // The bot is told before the item leaves the panel, then the item is moved into
                // the player's inventory and the move effect plays.
                BotBody.AntesDeTirarDoPainel(painel, item);
                jogador.GetInventory().MoveItemToThis(painel, item);
                __instance.m_moveItemEffects.Create(__instance.transform.position, Quaternion.identity, null, 1f);
                return false;
            }
        }

        /// <summary>
        /// Runs for every dropped item, passing it to BotBody.AntesDeTirarDoPainel before the
        /// game's drop code moves it out of its inventory.
        /// </summary>
        [HarmonyPatch(typeof(Humanoid), nameof(Humanoid.DropItem))]
        private static class Humanoid_DropItem
        {
            [HarmonyPrefix]
            private static void Prefix(Inventory inventory, ItemDrop.ItemData item)
            {
                BotBody.AntesDeTirarDoPainel(inventory, item);
            }
        }

        /// <summary>
        /// Shows a centered message to the local player, if there is one.
        /// </summary>
        private static void Avisar(string texto)
        {
            if (Player.m_localPlayer)
            {
                Player.m_localPlayer.Message(MessageHud.MessageType.Center, texto);
            }
        }

        // O selo de peso do baú fica escondido enquanto a mochila do bot
        // estiver aberta, e volta quando ela fecha.
        private static GameObject _pesoBau;
        /// <summary>
        /// Records that this code hid the badge, so only what it hid is shown again.
        /// </summary>
        private static bool _pesoBauEscondido;

        private static void EsconderPesoDoBau(InventoryGui gui, bool esconder)
        {
            // The group is located only once, on the first call where the weight text exists, and
            // then reused.
            if (!_pesoBau && gui.m_containerWeight)
            {
                // Guarda o menor grupo em volta do número que tenha o ícone,
                // sem botões nem a grade dentro; sem ele, só o número.
                TMP_Text weight = gui.m_containerWeight;
                _pesoBau = weight.gameObject;
                for (Transform t = weight.transform.parent; t != null; t = t.parent)
                {
                    RectTransform rt = t as RectTransform;
                    if (!rt)
                    {
                        break;
                    }
                    // The search stops at anything larger than 170 on either side or containing
                    // buttons or a grid; the first smaller ancestor with an icon becomes the
                    // group, and otherwise only the number is hidden.
                    if (rt.rect.width > 170f
                        || rt.rect.height > 170f
                        || t.GetComponentInChildren<Button>(true)
                        || t.GetComponentInChildren<InventoryGrid>(true))
                    {
                        break;
                    }
                    if (IconeDentro(t, weight) != null)
                    {
                        _pesoBau = t.gameObject;
                        break;
                    }
                }
            }

            if (!_pesoBau)
            {
                return;
            }

            // Hides the badge only when it is visible, and restores it only when it was hidden
            // here.
            if (esconder && _pesoBau.activeSelf)
            {
                _pesoBau.SetActive(false);
                _pesoBauEscondido = true;
            }
            else if (!esconder && _pesoBauEscondido)
            {
                _pesoBau.SetActive(true);
                _pesoBauEscondido = false;
            }
        }
    }
}
