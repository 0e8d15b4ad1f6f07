using UnityEngine;
using UnityEngine.UI;

public class UILocalize : MonoBehaviour
{
    public string Key;

    void Start()
    {
        OnLocalize();
    }

    void OnLocalize()
    {
        Text label = GetComponent<Text>();
        if (label != null && !string.IsNullOrEmpty(Key))
        {
            label.text = Localization.Get(Key);
        }
    }
}
