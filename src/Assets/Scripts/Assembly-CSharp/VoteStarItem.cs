using UnityEngine;
using UnityEngine.UI;

// One star of the rate-the-app popup: its index and the image that shows it selected or not.
public class VoteStarItem : MonoBehaviour
{
    public int StarIndex;
    public Image StarImage;

    public void SetSprite(Sprite sprite)
    {
        StarImage.sprite = sprite;
    }
}
