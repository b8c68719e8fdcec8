// Stand-in for NGUI's UICamera: the cameras that pick UI objects. A raycast finds the nearest
// collider under a screen point; the mouse over and pressed on objects sends them NGUI's OnHover,
// OnPress and OnClick messages, and the pressed object is selected (OnSelect).
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    private static readonly List<UICamera> list = new List<UICamera>();
    private static GameObject hovered;
    private static GameObject pressed;
    private static GameObject selected;

    /// <summary>The object that has the selection: setting it sends the one before OnSelect(false)
    /// and the new one OnSelect(true).</summary>
    public static GameObject selectedObject
    {
        get { return selected; }
        set
        {
            if (selected == value) return;
            GameObject before = selected;
            selected = value;
            Notify(before, "OnSelect", false);
            Notify(value, "OnSelect", true);
        }
    }

    private void OnEnable()
    {
        list.Add(this);
    }

    private void OnDisable()
    {
        list.Remove(this);
    }

    /// <summary>The first UI camera handles the mouse for all of them.</summary>
    private void Update()
    {
        if (list.Count == 0 || list[0] != this) return;
        RaycastHit hit;
        GameObject over = Raycast(Input.mousePosition, out hit) ? hit.transform.gameObject : null;
        if (over != hovered)
        {
            Notify(hovered, "OnHover", false);
            Notify(over, "OnHover", true);
            hovered = over;
        }
        if (Input.GetMouseButtonDown(0))
        {
            pressed = over;
            selectedObject = over;
            Notify(pressed, "OnPress", true);
        }
        if (Input.GetMouseButtonUp(0))
        {
            Notify(pressed, "OnPress", false);
            if (pressed != null && pressed == over) Notify(pressed, "OnClick", null);
            pressed = null;
        }
    }

    private static void Notify(GameObject go, string message, object arg)
    {
        if (go != null) go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>Casts the screen point through each enabled UI camera that sees it and returns the
    /// nearest hit on an object of a layer the camera draws.</summary>
    public static bool Raycast(Vector3 inPos, out RaycastHit hit)
    {
        foreach (UICamera ui in list.ToArray())
        {
            Camera cam = ui.GetComponent<Camera>();
            if (cam == null || !cam.enabled) continue;
            Vector3 viewport = cam.ScreenToViewportPoint(inPos);
            if (viewport.x < 0f || viewport.x > 1f || viewport.y < 0f || viewport.y > 1f) continue;
            bool found = false;
            hit = new RaycastHit();
            foreach (RaycastHit h in Physics.RaycastAll(cam.ScreenPointToRay(inPos)))
            {
                if ((cam.cullingMask & (1 << h.transform.gameObject.layer)) == 0) continue;
                if (!found || h.distance < hit.distance) hit = h;
                found = true;
            }
            if (found) return true;
        }
        hit = new RaycastHit();
        return false;
    }
}
