/*
 * Lets the pointer drag a UI element within a bounding rectangle. A press stores the
 * pointer-to-element offset and reports selection, a drag moves the element while keeping that
 * offset, and the drag end clears the offset and reports the final position.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ControlElementVisualizer : MonoBehaviour, IPointerDownHandler, IDragHandler, IEndDragHandler
{
    public RectTransform borders;
    private RectTransform myRectTransform;
    private Color defaultColor;
    private Vector2 offset = Vector2.zero;

    private void Awake()
    {
        myRectTransform = GetComponent<RectTransform>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Only x and y are kept, so pressing at (300,200) on an element at (280,190) gives (20,10)
        // and the element does not jump to the pointer.
        offset = new Vector3(eventData.position.x, eventData.position.y, myRectTransform.position.z) - myRectTransform.position;
        EventsAgregator.ControlElementSelected(myRectTransform, true);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (Input.touchCount > 1)
        {
            return;
        }
        // Only the element's position point is tested against borders, not its whole rectangle.
        if (!RectTransformUtility.RectangleContainsScreenPoint(borders, new Vector3(eventData.position.x - offset.x, eventData.position.y - offset.y)))
        {
            return;
        }
        myRectTransform.position = new Vector3(eventData.position.x - offset.x, eventData.position.y - offset.y);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        offset = Vector2.zero;
        EventsAgregator.ControlElementPositionChange(myRectTransform.position);
    }
}
