// Stand-in for Unity's EventSystems pointer surface: the handler interfaces with Unity's signatures, and
// PointerEventData keeping only the pointer's screen position and button. There is no EventSystem and no
// raycasting here: the host calls a handler's method itself (e.g. button.OnPointerClick(new PointerEventData())).
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        /// <summary>Host-side: Unity's constructor takes the EventSystem; there is none here.</summary>
        public PointerEventData() { }

        /// <summary>The pointer's position in screen pixels.</summary>
        public Vector2 position { get; set; }

        /// <summary>The button of this event; Left unless the host says otherwise.</summary>
        public InputButton button { get; set; } = InputButton.Left;
    }
}
