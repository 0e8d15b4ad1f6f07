using UnityEngine;

// A rank tab of the personalization shop; its disabled look is shown while the rank is out of reach.
public class BookmarkTab : MonoBehaviour
{
    public GameObject DisabledSprite;
}
