// Stand-in for UnityEngine.UI and UnityEngine.EventSystems (Image, RawImage, Toggle, Slider, Button, EventSystem):
// the scene's UI events are not rebuilt; the player's set and call stand in for a person's clicks.
namespace UnityEngine.UI
{
    public class Image : Behaviour { }

    public class Button : Behaviour { }

    public class RawImage : Behaviour
    {
        public Texture texture;
    }

    public class Slider : Behaviour
    {
        public float value;
    }

    public class Toggle : Behaviour
    {
        public bool isOn;

        public void SetIsOnWithoutNotify(bool value) => isOn = value;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public static EventSystem current { get; internal set; }

        internal GameObject selected;

        public void SetSelectedGameObject(GameObject selected) => this.selected = selected;

        // ポインターはないので、UIの上にもない
        public bool IsPointerOverGameObject() => false;
    }
}
