// Stand-in for Valheim's radial menu (namespace Valheim.UI: RadialBase, IRadialConfig, OpenRadialConfig, RadialData,
// RadialDataSO, RadialDataInitializer, RadialMenuElement, EmoteElement, GroupElement) and Splatform.PlatformUserID:
// plain members the mod calls; not the game's code.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

namespace Splatform
{
    public struct PlatformUserID
    {
    }
}

namespace Valheim.UI
{
    // A page of the wheel: its name, its icon, and the elements it puts on the wheel.
    public interface IRadialConfig
    {
        string LocalizedName { get; }
        Sprite Sprite { get; }
        void InitRadialConfig(RadialBase radial);
    }

    public class RadialMenuElement : ScriptableObject
    {
        public string Name;
        public Func<bool> Interact;
        public Func<bool> CloseOnInteract;
    }

    public class EmoteElement : RadialMenuElement
    {
        public Image m_icon;
    }

    // Opens another page of the wheel.
    public class GroupElement : RadialMenuElement
    {
        public void Init(IRadialConfig config, IRadialConfig backConfig, RadialBase radial)
        {
            Name = config.LocalizedName;
            Interact = () =>
            {
                radial.Open(config);
                return true;
            };
            CloseOnInteract = () => false;
        }
    }

    public class RadialDataSO : ScriptableObject
    {
        public GroupElement GroupElement;
        public EmoteElement EmoteElement;
    }

    public static class RadialData
    {
        public static RadialDataSO SO;

        public static void Init(RadialDataSO so) => SO = so;
    }

    public class RadialDataInitializer : MonoBehaviour
    {
        public RadialDataSO _dataObject;

        private void Awake()
        {
            if (_dataObject != null) RadialData.Init(_dataObject);
        }
    }

    // The game's own wheel (emotes); it has no content here.
    public class OpenRadialConfig : ScriptableObject, IRadialConfig
    {
        public string LocalizedName => name;
        public Sprite Sprite => null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitRadialConfig(RadialBase radial) => radial.ConstructRadial(new List<RadialMenuElement>());
    }

    // The wheel: Open shows a page (the config fills it through ConstructRadial); the host picks an element with Choose.
    public class RadialBase : MonoBehaviour
    {
        public bool CanOpen = true;
        public bool ShouldAnimateIn;
        public Action<float> OnInteractionDelay;
        private List<RadialMenuElement> m_elements = new List<RadialMenuElement>();

        public bool Active { get; private set; }
        public IReadOnlyList<RadialMenuElement> Elements => m_elements;

        public void Open(IRadialConfig config, RadialMenuElement selected = null)
        {
            if (!CanOpen || config == null) return;
            Active = true;
            config.InitRadialConfig(this);
        }

        public void ConstructRadial(List<RadialMenuElement> elements) => m_elements = elements ?? new List<RadialMenuElement>();

        public void Close()
        {
            Active = false;
            m_elements = new List<RadialMenuElement>();
        }

        // Runs element i as a click on it would; closes the wheel when the element says so.
        public bool Choose(int i)
        {
            if (!Active || i < 0 || i >= m_elements.Count) return false;
            RadialMenuElement e = m_elements[i];
            bool done = e.Interact != null && e.Interact();
            if (e.CloseOnInteract != null && e.CloseOnInteract()) Close();
            return done;
        }
    }
}
