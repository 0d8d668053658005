/*
 * Plays an atlas's sprites as frames on this object's UISprite, advancing one frame every
 * frameTime seconds while play is set. Clearing play hides the sprite and rewinds to the first
 * frame.
 */
using UnityEngine;


[RequireComponent(typeof(UISprite))]
public class FrameAnimation : MonoBehaviour 
{
    public int depth;
    public bool play;
    public float frameTime;
    public bool loop;
    public bool pingPong;
    public UIAtlas framesAtlas;

    private int currentFrameIndex;
    private bool inverse;
    private bool plaing;

    private UISprite currentFrame;

    /// <summary>
    /// Time the shown frame began. The first frame appears once Time.time passes this value plus
    /// frameTime.
    /// </summary>
    private float frameStartTime = 0.1f;

    private void Start()
    {
        currentFrame = GetComponent<UISprite>();
        currentFrame.atlas = framesAtlas;
        currentFrame.depth = depth;
        currentFrame.spriteName = framesAtlas.spriteList[0].name;
        currentFrame.MakePixelPerfect();        
    }

    private void Update()
    {
        if (!play)
        {
            plaing = false;

            currentFrame.enabled = false;            
            currentFrameIndex = 0;
        }
        else
        {
            if (Time.time - frameStartTime >= frameTime)
            {
                plaing = true;
                currentFrame.enabled = true;
                
                currentFrame.spriteName = framesAtlas.spriteList[currentFrameIndex].name;

                frameStartTime = Time.time;

                // With three frames, loop plus pingPong runs 0,1,2,1,0,1,… and loop alone runs
                // 0,1,2,0,…. Without loop the last frame is held.
                if (currentFrameIndex == framesAtlas.spriteList.Count - 1 && !pingPong && loop)
                {
                    currentFrameIndex = 0;
                }

                else if ((!inverse && currentFrameIndex < framesAtlas.spriteList.Count - 1) || (currentFrameIndex == 0))
                {
                    inverse = false;
                    currentFrameIndex ++;
                }
                else if(loop)
                {
                    inverse = true;
                    currentFrameIndex --;
                }
            
            }
        }

    }
}
