/*
 * Each call floats one icon over every given container that is near the local player and in front
 * of the camera, using a pool of HUD images under a single root. Atualizar checks the HUD, player,
 * camera, map and menu, builds the root lazily, then for each container finds its top with Topo,
 * projects it to the screen and takes the next pooled icon by index. The count of icons used in
 * the call splits the pool: icons past it are hidden at the end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace JarvisCompanion
{
    /// <summary>
    /// Um ícone flutuando <b>em cima de cada bauzinho</b> que o bot tá mexendo, visível até
    /// <see cref="DistanciaVer"/> metros, e some quando ele larga tudo e vai embora.
    /// </summary>
    internal static class MarcaBau
    {
        private const float DistanciaVer = 25f;
        private const float Tamanho = 34f;

        /// <summary>
        /// Parent of every icon; if the HUD destroys it, PrepararRaiz builds a new one and empties
        /// the pool.
        /// </summary>
        private static UnityEngine.RectTransform _raiz;
        /// <summary>O ícone-base (um capacetinho que o jogo tem), pego uma vez.</summary>
        private static Sprite _sprite;

        /// <summary>
        /// Cada BAÚ com o bot lá ganha a marca, se estiver perto e na frente da câmera.
        /// </summary>
        public static void Atualizar(IReadOnlyList<Container> baus)
        {
            Hud hud = Hud.instance;
            Player jogador = Player.m_localPlayer;
            Camera cam = GameCamera.instance ? GameCamera.instance.m_camera : Camera.main;

            // Counts icons placed this call and is also the next pool index, so icons are reused
            // in order.
            int usados = 0;

            if (hud && hud.m_rootObject && jogador && cam && baus.Count > 0 && !Minimap.IsOpen() && !Menu.IsVisible())
            {
                if (!PrepararRaiz(hud)) return;
                foreach (Container bau in baus)
                {
                    if (!bau) continue;
                    float distancia = Vector3.Distance(jogador.transform.position, bau.transform.position);
                    if (distancia > DistanciaVer) continue;
                    Vector3 topo = Topo(bau) + Vector3.up * 0.55f;
                    Vector3 tela = cam.WorldToScreenPoint(topo);
                    // A z of zero or less means the point is behind the camera, where x and y
                    // would be mirrored onto the screen.
                    if (tela.z <= 0f) continue;

                    Image ic = IconeDo(usados++);
                    // The container's x shifts the phase so neighbouring containers bob out of
                    // step, by up to 4 pixels.
                    float sobe = Mathf.Sin(Time.time * 2.2f + bau.transform.position.x) * 4f;
                    ic.rectTransform.position = new Vector3(tela.x, tela.y + sobe, 0f);
                    // Shrinks with distance: 0 m gives 1.25, 12.5 m gives 0.95, 25 m gives 0.65.
                    float perto = Mathf.Clamp(1.25f - distancia / DistanciaVer * 0.6f, 0.6f, 1.25f);
                    ic.rectTransform.localScale = Vector3.one * perto;
                    if (!ic.gameObject.activeSelf) ic.gameObject.SetActive(true);
                }
            }
            // Also runs when the check above fails, so every icon hides while the map or menu is
            // open or the list is empty.
            for (int i = usados; i < _icones.Count; i++)
                if (_icones[i] && _icones[i].gameObject.activeSelf) _icones[i].gameObject.SetActive(false);
        }

        /// <summary>O alto do baú: o topo do colisor, senão um metro acima dele.</summary>
        private static Vector3 Topo(Container bau)
        {
            Collider colisor = bau.GetComponentInChildren<Collider>();
            if (colisor)
                return new Vector3(bau.transform.position.x, colisor.bounds.max.y, bau.transform.position.z);
            return bau.transform.position + Vector3.up;
        }

        private static bool PrepararRaiz(Hud hud)
        {
            if (_raiz) return true;
            // The old images were children of the lost root, so the pool is emptied before
            // building a new one.
            _icones.Clear();
            _raiz = new GameObject("JarvisCompanion_MarcasDeBau", new Type[] { typeof(RectTransform) }).GetComponent<RectTransform>();
            _raiz.SetParent(hud.m_rootObject.transform, false);
            // As first child the icons draw behind the rest of the HUD.
            _raiz.SetAsFirstSibling();
            return true;
        }

        private static Sprite PegarSprite()
        {
            if (_sprite) return _sprite;
            ObjectDB db = ObjectDB.instance;
            // The first prefab with at least one icon wins; if none has one, the sprite stays null
            // and is looked up again for the next new icon.
            foreach (string nome in new string[] { "HelmetBronze", "HelmetLeather", "HelmetTrollLeather" })
            {
                GameObject prefab = db ? db.GetItemPrefab(nome) : null;
                ItemDrop item = prefab ? prefab.GetComponent<ItemDrop>() : null;
                if (item != null && item.m_itemData != null && item.m_itemData.m_shared.m_icons != null && item.m_itemData.m_shared.m_icons.Length != 0)
                {
                    _sprite = item.m_itemData.m_shared.m_icons[0];
                    break;
                }
            }
            return _sprite;
        }

        private static Image IconeDo(int i)
        {
            // Grows the pool just far enough to hold index i.
            while (_icones.Count <= i)
            {
                GameObject go = new GameObject("MarcaBau", new Type[]
                {
            typeof (RectTransform),
            typeof (Image)
                });
                RectTransform component = go.GetComponent<RectTransform>();
                component.SetParent(_raiz, false);
                component.sizeDelta = new Vector2(Tamanho, Tamanho);
                Image image = go.GetComponent<Image>();
                image.sprite = PegarSprite();
                image.preserveAspect = true;
                image.raycastTarget = false;
                // With no sprite, the icon is a plain translucent yellow square.
                image.color = image.sprite != null ? Color.white : new Color(1f, 0.82f, 0.29f, 0.9f);
                _icones.Add(image);
            }
            return _icones[i];
        }

        private static readonly List<Image> _icones = new List<Image>();
    }
}
