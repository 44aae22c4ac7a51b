using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JarvisCompanion;

/// <summary>
/// Barra de vida e stamina do bot, no canto superior-esquerdo da HUD (sobre o Valheim,
/// sem mexer nele). Toda construída por código, como a GUI da IA.
/// </summary>
internal static class HudBot
{
    private static RectTransform _raiz;
    private static TMP_Text _nome;
    private static RectTransform _vida;
    private static RectTransform _stamina;
    private static TMP_Text _vidaTexto;

    // Comidas do bot, abaixo da barra de stamina: cada ícone sobre um fundo cinza,
    // esvaziando conforme a comida se consome — mostra há quanto tempo ele comeu.
    private static readonly Image[] _comidas = new Image[Core.ComidasBot.Maximo];
    private static readonly Image[] _comidasFundo = new Image[Core.ComidasBot.Maximo];

    private const float Largura = 190f;
    private const float AlturaBarra = 9f;

    public static void Atualizar(BotBody corpo)
    {
        var hud = Hud.instance;
        bool mostrar = Plugin.BarraNaTela.Value && hud != null && hud.m_rootObject != null &&
                       hud.m_rootObject.activeInHierarchy && corpo != null && corpo.Humanoid != null &&
                       !Minimap.IsOpen() && !Menu.IsVisible();
        if (!mostrar)
        {
            // Only hides what was already built; nothing is created while the panel is hidden.
            if (_raiz != null && _raiz.gameObject.activeSelf) _raiz.gameObject.SetActive(false);
            return;
        }

        if (!Preparar(hud)) return;
        if (!_raiz.gameObject.activeSelf) _raiz.gameObject.SetActive(true);

        // Position is reapplied every frame so changes to the configured offsets take effect
        // without rebuilding.
        _raiz.anchoredPosition = new Vector2(Plugin.BarraX.Value, Plugin.BarraY.Value);

        Humanoid humanoid = corpo.Humanoid;

        // The floor of 1 avoids dividing by zero. With health 37.2 and max 80, the bar fills 0.465
        // and the text reads "38/80".
        float maxVida = Mathf.Max(1f, humanoid.GetMaxHealth());
        float vida = Mathf.Clamp01(humanoid.GetHealth() / maxVida);
        _vida.anchorMax = new Vector2(vida, 1f);
        _vidaTexto.text = $"{Mathf.CeilToInt(humanoid.GetHealth())}/{Mathf.CeilToInt(maxVida)}";

        BotStatus status = corpo.Status;
        // With no status or a zero maximum, stamina shows as full.
        float stamina = (status != null && status.Stamina.Max > 0f)
            ? Mathf.Clamp01(status.Stamina.Atual / status.Stamina.Max) : 1f;
        _stamina.anchorMax = new Vector2(stamina, 1f);

        _nome.text = corpo.Caido ? humanoid.GetHoverName() + Core.Tr.T(" <color=#ff6060>(caído)</color>")
                                 : humanoid.GetHoverName();

        // As comidas. Cada ícone se esvazia conforme o tempo da sua comida acaba.
        for (int i = 0; i < Core.ComidasBot.Maximo; i++)
        {
            Core.ComidasBot.Ativa c = status != null && i < status.Comidas.Lista.Count
                ? status.Comidas.Lista[i] : null;
            Sprite sprite = c != null ? IconeDe(c.Nome) : null;
            _comidas[i].enabled = sprite != null;
            _comidas[i].sprite = sprite;

            if (c != null && c.D.Duracao > 0f)
            {
                // With Tempo 300 and Duracao 1200, f is 0.25, which does not blink because the
                // test is strict. Below that, alpha swings between 0.45 and 0.85 about once per
                // second.
                float f = Mathf.Clamp01(c.Tempo / c.D.Duracao);
                // Perto do fim, o ícone pisca para chamar a atenção
                // de que a comida está prestes a acabar.
                _comidas[i].color = new Color(1f, 1f, 1f,
                    f < 0.25f ? 0.45f + 0.4f * Mathf.PingPong(Time.time * 2f, 1f) : 1f);
                // The 0.15 floor keeps a nearly finished food visible instead of emptying the icon
                // completely.
                _comidas[i].fillAmount = Mathf.Max(0.15f, f);
            }
        }
    }

    /// <summary>O mesmo ícone da comida no menu do Valheim (m_itemData.m_shared.m_icons[0]).</summary>
    private static Sprite IconeDe(string prefab)
    {
        var go = ObjectDB.instance ? ObjectDB.instance.GetItemPrefab(prefab) : null;
        ItemDrop drop = go ? go.GetComponent<ItemDrop>() : null;
        Sprite[] icons = drop ? drop.m_itemData.m_shared.m_icons : null;
        return icons != null && icons.Length > 0 ? icons[0] : null;
    }

    private static bool Preparar(Hud hud)
    {
        // Built only once: a non-null _raiz means every field below exists, so this always returns
        // true after the first call.
        if (_raiz != null) return true;

        // Inactive children are included so a font template is found even when that text is
        // hidden. If none is found, Texto keeps the TextMeshPro default font.
        var modelo = hud.m_rootObject.GetComponentInChildren<TMP_Text>(true);

        var go = new GameObject("JarvisCompanion_BarraDoBot", typeof(RectTransform), typeof(Image));
        _raiz = go.GetComponent<RectTransform>();
        _raiz.SetParent(hud.m_rootObject.transform, false);
        _raiz.anchorMin = _raiz.anchorMax = new Vector2(0f, 1f);
        _raiz.pivot = new Vector2(0f, 1f);
        // 202 wide leaves a 6px margin on each side of the 190 bars. 64 tall fits the food row,
        // which spans -44 to -62.
        _raiz.sizeDelta = new Vector2(Largura + 12f, 64f);
        var fundoRaiz = go.GetComponent<Image>();
        fundoRaiz.color = new Color(0f, 0f, 0f, 0.45f);
        // None of the panel's images take raycasts, so the overlay never blocks clicks on the game
        // HUD.
        fundoRaiz.raycastTarget = false;

        _nome = Texto(_raiz, modelo, 14f, new Vector2(6f, -3f), new Vector2(Largura, 18f), TextAlignmentOptions.TopLeft);

        _vida = Barra(_raiz, new Vector2(6f, -22f), new Color(0.75f, 0.12f, 0.10f), out var fundoVida);
        _vidaTexto = Texto(fundoVida, modelo, 10f, Vector2.zero, new Vector2(Largura, AlturaBarra + 2f),
            TextAlignmentOptions.Center);
        // The text is 11 tall on a 9-tall bar, and this nudges it up 1px to centre it.
        _vidaTexto.rectTransform.anchoredPosition = new Vector2(0f, 1f);

        _stamina = Barra(_raiz, new Vector2(6f, -34f), new Color(0.95f, 0.75f, 0.15f), out _);

        // Ícones de comida abaixo da stamina, um por slot, cada um com o
        // seu cinza de fundo.
        for (int i = 0; i < Core.ComidasBot.Maximo; i++)
        {
            var fundoGo = new GameObject("FundoComida", typeof(RectTransform), typeof(Image));
            var fundo = fundoGo.GetComponent<RectTransform>();
            fundo.SetParent(_raiz, false);
            fundo.anchorMin = fundo.anchorMax = new Vector2(0f, 1f);
            fundo.pivot = new Vector2(0f, 1f);
            fundo.sizeDelta = new Vector2(18f, 18f);
            // Slots sit 22px apart, at x = 6, 28 and 50.
            fundo.anchoredPosition = new Vector2(6f + i * 22f, -44f);
            _comidasFundo[i] = fundoGo.GetComponent<Image>();
            _comidasFundo[i].color = new Color(1f, 1f, 1f, 0.12f);
            _comidasFundo[i].raycastTarget = false;

            var icoGo = new GameObject("Comida", typeof(RectTransform), typeof(Image));
            var icone = icoGo.GetComponent<RectTransform>();
            icone.SetParent(fundo, false);
            icone.anchorMin = Vector2.zero;
            icone.anchorMax = Vector2.one;
            icone.offsetMax = icone.offsetMin = Vector2.zero;
            var img = icoGo.GetComponent<Image>();
            img.preserveAspect = true;
            img.raycastTarget = false;
            // Vertical fill starts at the bottom by default, so lowering fillAmount drains the
            // icon from the top.
            img.type = Image.Type.Filled;
            img.fillMethod = Image.FillMethod.Vertical;
            // Starts hidden until a food occupies the slot.
            img.enabled = false;
            _comidas[i] = img;
        }
        return true;
    }

    /// <summary>Barra (fundo + preenchimento). Devolve o preenchimento e, em <paramref name="fundo"/>,
    /// o fundo — o valor da vida é escrito em cima dele.</summary>
    private static RectTransform Barra(RectTransform pai, Vector2 pos, Color cor, out RectTransform fundo)
    {
        var fundoGo = new GameObject("FundoBarra", typeof(RectTransform), typeof(Image));
        fundo = fundoGo.GetComponent<RectTransform>();
        fundo.SetParent(pai, false);
        fundo.anchorMin = fundo.anchorMax = new Vector2(0f, 1f);
        fundo.pivot = new Vector2(0f, 1f);
        fundo.sizeDelta = new Vector2(Largura, AlturaBarra);
        fundo.anchoredPosition = pos;
        var imgFundo = fundoGo.GetComponent<Image>();
        imgFundo.color = new Color(0.10f, 0.10f, 0.10f, 0.8f);
        imgFundo.raycastTarget = false;

        var barraGo = new GameObject("Barra", typeof(RectTransform), typeof(Image));
        var barra = barraGo.GetComponent<RectTransform>();
        barra.SetParent(fundo, false);
        barra.anchorMin = new Vector2(0f, 0f);
        barra.anchorMax = new Vector2(1f, 1f);
        // Stretched to the background; Atualizar shrinks it by moving anchorMax.x.
        barra.offsetMax = barra.offsetMin = Vector2.zero;
        var img = barraGo.GetComponent<Image>();
        img.color = cor;
        img.raycastTarget = false;
        return barra;
    }

    /// <summary>Texto com a fonte do Valheim, copiada do HUD do próprio jogo.</summary>
    private static TMP_Text Texto(RectTransform pai, TMP_Text modelo, float tamanho, Vector2 pos, Vector2 tam,
                                  TextAlignmentOptions alinhar)
    {
        // Desligado até ter a fonte — sem isto o TMP ainda não pronto pintava o quadrado de fallback.
        var go = new GameObject("Texto", typeof(RectTransform));
        go.SetActive(false);
        var rt = go.GetComponent<RectTransform>();
        rt.SetParent(pai, false);
        rt.anchorMin = rt.anchorMax = new Vector2(0f, 1f);
        rt.pivot = new Vector2(0f, 1f);
        rt.sizeDelta = tam;
        rt.anchoredPosition = pos;
        var txt = go.AddComponent<TextMeshProUGUI>();
        if (modelo)
        {
            txt.font = modelo.font;
            txt.fontSharedMaterial = modelo.fontSharedMaterial;
        }
        txt.fontSize = tamanho;
        txt.alignment = alinhar;
        txt.color = Color.white;
        txt.richText = true;
        txt.raycastTarget = false;
        txt.textWrappingMode = TextWrappingModes.NoWrap;
        // Activated only after the font and settings are set.
        go.SetActive(true);
        return txt;
    }
}
