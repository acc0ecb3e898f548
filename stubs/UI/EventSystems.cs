// Stand-in for UnityEngine.EventSystems (UIBehaviour, EventSystem, pointer event data and handlers), plain, for running the scripts outside Unity.
// The host delivers input by calling a handler's method directly, e.g. button.OnPointerClick(new PointerEventData(null)).
namespace UnityEngine.EventSystems
{
    // Base of the UI components. CORE's AddComponent turns the GameObject's transform into a RectTransform
    // for any UIBehaviour it adds. No lifecycle messages here, so the scripts' own ones are never hidden.
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 delta;      // pointer movement since the last event (a swipe's speed)

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public interface IPointerClickHandler { }
    public interface IPointerDownHandler { }
    public interface IPointerUpHandler { }
    public interface IPointerExitHandler { }
}
