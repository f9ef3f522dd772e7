/*
 * Scrolls the level map vertically with an orthographic camera. Drag stores the latest vertical
 * pointer delta, and Update applies it each frame with easing and a y clamp, so a released drag
 * coasts to a stop. On start, the camera size is chosen from the screen aspect. The map then jumps
 * to the PointerUI marker, and does so again whenever that marker is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MapMover : MonoBehaviour
{
    public float Min;
    private float Max;
    public Camera cam;
    private float deltaY;
    public void Drag(BaseEventData eventData)
    {
        if (!(eventData is PointerEventData))
        {
            return;
        }

        PointerEventData data = eventData as PointerEventData;
        
        // Drags whose pointer entered through no camera are ignored.
        if (!data.enterEventCamera)
        {
            return;
        }
        deltaY = data.delta.y;
    }

    void Start()
    {
        SetCameraSize();
        
        
        Singleton<PointerUI>.Instance.OnPointerSet.AddListener(MoveToPointer);
        
        if (Singleton<PointerUI>.Instance.Current != null)
        {
            MoveToPointer();
        }
    }

    public void MoveToPointer()
    {
        transform.position = new Vector3(transform.position.x,transform.position.y - Singleton<PointerUI>.Instance.transform.localPosition.y);
    }
    public void Update() {
        Smooth();
    }

    public void Smooth() {
        // Working in screen space lets the pixel delta apply directly. The Lerp adds half of it,
        // so a 30 px drag moves the map 15 px this frame.
        Vector3 point = cam.WorldToScreenPoint(transform.position);
        //ако го мърдаме ръчно деф. локация по игрека е малко
        //смаза плавното местене и като пусне потребителя минава мъничко още 
        //с тази локация която му трагва да смаже ефекта и места картата плавно на следващия фрейм 
        //ето така става на 1 фрейм вместо няколко
        
        point.y = Mathf.Lerp(point.y,point.y + deltaY,.5f);
        
        Vector3 worldPosition = cam.ScreenToWorldPoint(point);
        worldPosition.y = Mathf.Clamp(worldPosition.y, Min, Max);
        transform.position = worldPosition;
        // Each frame removes a fifteenth of the delta, e.g. 30 becomes 28, then 26.13, until it is
        // within 0.001 of zero and is reset.
        if (deltaY != 0)
        {
            if (deltaY > .001f)
            {
                deltaY -= deltaY / 15f;
            }
            else if (deltaY < -.001f)
            {
                deltaY -= deltaY / 15f;
            }

            if (deltaY > -.001f && deltaY < .001f)
            {
                deltaY = 0;
            }
        }
    }
    public void SetMin(float min)
    {
        Min = min;
    }

    [ContextMenu("SetCamSize")]
    public void SetCameraSize()
    {
        // Checks run in order and the last match wins. The 9:16 and 0.64 ranges overlap, so an
        // aspect of 0.6 ends with size 14.5. An unmatched aspect leaves the camera as it is.
        if (System.Math.Abs(cam.aspect - .75f) < .05f)
        {
            cam.orthographicSize = 12f;
            cam.transform.position = new Vector3(0f, -3f, -10f);
        }
        if (System.Math.Abs(cam.aspect - .5625f) < .05f)
        {
            cam.orthographicSize = 16f;
            cam.transform.position = new Vector3(0f, 0, -10f);
        }
        if (System.Math.Abs(cam.aspect - .64f) < .05f)
        {
            cam.orthographicSize = 14.5f;
            cam.transform.position = new Vector3(0f, -1f, -10f);
        }
    }

}
