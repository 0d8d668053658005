/*
 * Base for a side that slides one selected stone along one selected path. Move moves the stone
 * toward the path's end point and reports each position to GameField. Release then reports the
 * finished move and clears the selection.
 */
using UnityEngine;
using System.Collections;

public class BasicPlayer : MonoBehaviour
{
    public Player player;
    public Stone currentStone;
    public StonePath currentPath;
    public float speed = 3f;

    public void Release()
    {
        if (currentPath != null && currentStone != null)
        {
            GameField.Instance.OnStoneRelease(currentStone, currentPath);           
        }
        currentStone = null;
        currentPath = null;
    }

    public IEnumerator Move()
    {
        float currentOffset = 0;
        StonePoint endPoint = currentPath.GetEndPoint();
        // With speed 3 the offset reaches 1 after about a third of a second. The offset only
        // advances while a stone is selected.
        while(currentOffset < 1)
        {
            if (currentStone != null)
            {
                currentOffset += Time.deltaTime * speed;
                Vector3 newStonePosition = Vector3.Lerp(currentStone.stonePoint.transform.position, endPoint.transform.position, currentOffset);
                GameField.Instance.OnStoneUpdatePosition(currentStone, newStonePosition);
            }
            yield return new WaitForEndOfFrame();
        }
        Release();

    }

    
}
