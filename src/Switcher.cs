/*
 * A two-state toggle whose sprite moves between path ends and reports each new value through
 * onChanged. A press picks the path that starts where the sprite rests, and while it is held
 * Update drags the sprite along that path. On release, a tap animates the sprite to the far end. A
 * drag either flips the value when left away from the start or snaps the sprite back. OnChanged
 * places the sprite at the start of the path for the current value and clears the sliding and
 * moving flags.
 */
using System.Collections;
using UnityEngine;
using System;

public class Switcher : MonoBehaviour {
    const float HALF_PATH_X = 0.1f;
    const float DELTA_SPRITEAI_TOUCH_OFFSET = 0.1f;
    const float DELTA_STONEPOINT_OFFSET = 0.005f;
    public Action<bool> onChanged;
    public StonePath path1_2;
    public StonePath path2_1;
    public UISprite sprite;
    public UILabel label;
    public UIButton button;
    StonePath currentPath;
    public bool value = true;
    public float speed = 2;
    private bool sliding;
    private bool isMoving;
    private Vector3 mouseStartPoint;
    private Vector3 spriteOffest = Vector3.zero;

    private void Start()
    {
        button.onPress += OnButtonPressed;
        // Places the sprite and fires onChanged once at startup for the initial value.
        OnChanged();
    }

    private void Update()
    {
        if (currentPath != null)
        {
            OnSriteMoved();
        }
    }

    public virtual void OnChanged()
    {

        if (value)
        {
            sprite.transform.position = path1_2.point1.transform.position;
        }
        else
        {
            sprite.transform.position = path2_1.point1.transform.position;
        }

        if (onChanged != null)
        {
            onChanged(value);
        }
        sliding = false;
        isMoving = false;
    }

    public void OnSriteMoved()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        // The pointer becomes a world point at the camera-to-sprite distance, roughly in the
        // sprite's plane.
        Vector3 touchPosition = ray.GetPoint((Camera.main.transform.position - sprite.gameObject.transform.position).magnitude);
        // A grab more than 0.1 units sideways from the sprite centre does not drag it.
        if (Mathf.Abs(spriteOffest.x) > HALF_PATH_X) return;
        // Moves under 0.005 units from the press point are ignored, so a tap is not taken for a
        // slide. Beyond that, the offset keeps the grabbed spot under the pointer, and GetPosition
        // clamps the sprite onto the segment.
        if ((touchPosition - mouseStartPoint).magnitude > DELTA_STONEPOINT_OFFSET)
        {
            sliding = true;
            touchPosition += spriteOffest;
            Vector3 spritePosition = currentPath.GetPosition(touchPosition);
            sprite.gameObject.transform.position = spritePosition;
        }
    }

    IEnumerator SpriteMoving(UISprite sprite, Vector3 endPoint)
    {
        float currentOffset = 0;
        // currentOffset grows by deltaTime × speed, so at speed 2 the move takes about half a
        // second. Each frame lerps from the current position, which slows the motion near the end.
        while (currentOffset < 1)
        {
            currentOffset += Time.deltaTime * speed;
            Vector3 newStonePosition = Vector3.Lerp(sprite.gameObject.transform.position, endPoint, currentOffset);
            sprite.gameObject.transform.position = newStonePosition;
            yield return new WaitForEndOfFrame();
        }
        value = !value;
        OnChanged();
    }

    void OnButtonPressed(bool isPressed)
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        Vector3 touchPosition = ray.GetPoint((Camera.main.transform.position - sprite.gameObject.transform.position).magnitude);

        if (isPressed)
        {
            // New presses are ignored while a move is in progress; OnChanged or a snap-back clears
            // isMoving.
            if (isMoving) return;
            SoundEffectsController.Instance.PlayEffect(SoundEffectsTypes.ButtonClick);
            isMoving = true;
            // Local x values rounded to whole units tell which end the sprite rests at.
            if (Convert.ToInt32(sprite.gameObject.transform.localPosition.x) == Convert.ToInt32(path1_2.point1.transform.localPosition.x))
            {
                currentPath = path1_2;
            }
            else
            {
                currentPath = path2_1;
            }
            spriteOffest = sprite.gameObject.transform.position - touchPosition;
            sliding = false;
            mouseStartPoint = touchPosition;
        }
        else
        {
            if (currentPath != null)
            {
                SoundEffectsController.Instance.PlayEffect(SoundEffectsTypes.StonePress);
                if (!sliding)
                {
                    StartCoroutine(SpriteMoving(sprite, currentPath.point2.transform.position));
                }
                else
                {
                    // A drag released more than 0.1 units from the start counts as a switch even
                    // short of the far end; otherwise the sprite snaps back and onChanged is not
                    // fired.
                    if ((currentPath.point1.transform.position - sprite.gameObject.transform.position).magnitude > DELTA_SPRITEAI_TOUCH_OFFSET)
                    {
                        value = !value;
                        OnChanged();
                    }
                    else
                    {
                        sprite.gameObject.transform.position = currentPath.point1.transform.position;
                        isMoving = false;
                    }
                }
                // Clearing currentPath stops Update from dragging.
                currentPath = null;
                spriteOffest = Vector3.zero;
                mouseStartPoint = Vector3.zero;
                sliding = false;
            }
        }
    }

}
