// Stand-in for NGUI's UICamera: turns the pointer into OnPress and OnClick messages for the
// nearest object with an enabled collider under it.
using System.Linq;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    private GameObject pressed;
    private bool wasHeld;

    /// <summary>The nearest (smallest z) active object whose enabled box collider holds the pointer.</summary>
    public static GameObject hoveredObject
    {
        get
        {
            Vector3 pointer = Input.mousePosition;
            return Object.FindObjectsOfType<BoxCollider>().Where(box => box.enabled && Holds(box, pointer))
                .OrderBy(box => box.transform.position.z).Select(box => box.gameObject).FirstOrDefault();
        }
    }

    private static bool Holds(BoxCollider box, Vector3 pointer)
    {
        Vector3 scale = box.transform.lossyScale;
        Vector3 center = box.transform.position + Vector3.Scale(box.center, scale);
        return Mathf.Abs(pointer.x - center.x) <= Mathf.Abs(box.size.x * scale.x) / 2
            && Mathf.Abs(pointer.y - center.y) <= Mathf.Abs(box.size.y * scale.y) / 2;
    }

    /// <summary>The pointer going down presses the hovered object; going up releases it, and clicks it if still over it.</summary>
    void Update()
    {
        bool held = Input.GetMouseButton(0);
        if (held && !wasHeld)
        {
            pressed = hoveredObject;
            if (pressed != null)
            {
                pressed.SendMessage("OnPress", true);
            }
        }
        else if (!held && wasHeld && pressed != null)
        {
            GameObject released = pressed;
            pressed = null;
            released.SendMessage("OnPress", false);
            if (hoveredObject == released)
            {
                released.SendMessage("OnClick");
            }
        }
        wasHeld = held;
    }
}
