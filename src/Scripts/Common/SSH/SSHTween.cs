using System.Collections;
using UnityEngine;

public class SSHTween : MonoBehaviour
{
    public enum Property
    {
        Position,
        Rotation,
        Scale
    }

    public Property PropertyToTween;
    public Vector3 m_vectorFrom;
    public Vector3 m_vectorTo;
    public float Duration = 1f;
    public bool IgnoreTimeScale;

    public void Play()
    {
        StopAllCoroutines();
        StartCoroutine(Tween());
    }

    IEnumerator Tween()
    {
        float t = 0f;
        while (t < 1f)
        {
            Apply(Vector3.Lerp(m_vectorFrom, m_vectorTo, t));
            yield return null;
            t += (IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime) / Duration;
        }
        Apply(m_vectorTo);
    }

    void Apply(Vector3 value)
    {
        switch (PropertyToTween)
        {
            case Property.Position:
                transform.position = value;
                break;
            case Property.Rotation:
                transform.eulerAngles = value;
                break;
            case Property.Scale:
                transform.localScale = value;
                break;
        }
    }
}
