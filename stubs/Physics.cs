// Stand-in for the engine's 2D colliders and pointer events (UnityEngine.EventSystems). Engine checks the
// boxes for overlap each frame (OnTriggerEnter2D/OnTriggerExit2D) and Engine.Drag plays a drag gesture.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
    }

    // The box is the object's world position plus or minus size / 2.
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 delta;
    }

    public interface IEventSystemHandler
    {
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IDropHandler : IEventSystemHandler
    {
        void OnDrop(PointerEventData eventData);
    }
}
