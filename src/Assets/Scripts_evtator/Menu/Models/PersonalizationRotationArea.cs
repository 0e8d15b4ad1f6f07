using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using Telvano;
using Telvano.CharacterCustomization;

/// <summary>
/// Rotates the "CustomizationModel" child of the current model around the vertical axis while the
/// primary button is held inside this area. When disableVerticalScroll is set, that ScrollRect
/// stops scrolling vertically during a mostly horizontal drag.
/// </summary>
public class PersonalizationRotationArea : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	/// <summary>
	/// Instancia de interfáz de la tienda de personalización.
	/// </summary>
	public PersonalizationGUI PersonalizationGUI;

	/// <summary>
	/// La velocidad de rotación de la presentación del personaje.
	/// </summary>
	public float RotationSpeed = 5.0f;

	/// <summary>
	/// La velocidad de parada de la presentación del personaje.
	/// </summary>
	public float StopSpeed = 8.0f;

	/// <summary>
	/// Determina si el control de rotación del personaje se invierte.
	/// </summary>
	public bool InvertControl = true;

	/// <summary>
	/// Instancia de control de scroll que puede usarse para desactivar el scroll vertical de la vista cuando el personaje gira.
	/// </summary>
	public ScrollRect disableVerticalScroll = null;

	/// <summary>
	/// La velocidad de rotación de la presentación del personaje.
	/// </summary>
	private float speed;

    /// <summary>
    /// Sign of the last horizontal drag. Mathf.Sign gives 1 for zero, so a purely vertical drag
    /// counts as positive.
    /// </summary>
    private float direction = 1;

    /// <summary>
    /// Area width in screen pixels. It is set only in OnEnable, so size or canvas scale changes
    /// while enabled are not seen.
    /// </summary>
    private float width;

	/// <summary>
	/// Determina si se permite la interacción del usuario con respecto a la rotación de la presentación del personaje.
	/// </summary>
	public bool ExecuteRotation;

	/// <summary>
	/// Almacena la posición del puntero antes de producirse un evento (como por ejemplo el click del puntero).
	/// </summary>
    private Vector3? oldPos = null;

	/// <summary>
	/// Instancia de la corrutina activa.
	/// </summary>
	private Coroutine restoreCoroutine = null;


	/// <summary>
	/// Invocación del evento OnEnable del componente.
	/// </summary>
	private void OnEnable()
    {
        // The rect width is in canvas units. Multiplying by scaleFactor gives screen pixels, the
        // same units as Input.mousePosition. For example, 400 units at scale 1.5 gives 600 px.
        width = transform.GetComponent<RectTransform>().rect.width * SSHMenu.Instance.MapUI.GetCanvas().scaleFactor;

        ResetRotation();
	}

	/// <summary>
	/// Inicialización del control de entrada del puntero del área de rotación de la presentación.
	/// </summary>
	public void OnPointerEnter(PointerEventData eventData)
	{
		ExecuteRotation = true;
    }

    /// <summary>
    /// Finalización del control de salida del puntero del cuadrado de rotación de la presentación.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
		ExecuteRotation = false;
	}

	/// <summary>
	/// Reinicia la rotación a la posición inicial
	/// </summary>
	public void ResetRotation()
    {
		CharacterCustomization.Instance.CurrentModel.Instance.transform.Find("CustomizationModel").transform.rotation = Quaternion.identity;
	}

	/// <summary>
	/// Invocación de controlador de entrada de puntero de rotación de presentación.
	/// </summary>
	private void Update()
    {
        if (CharacterCustomization.Instance.CurrentModel != null)
        {
            if (Input.GetMouseButton(0) && ExecuteRotation)
            {
                Vector3 delta = Vector3.zero;
                // The first frame of a press has no previous position, so the delta stays zero and
                // the model does not jump.
                if (oldPos != null)
                {
                    delta = Input.mousePosition - (Vector3)oldPos;
                }

                if (disableVerticalScroll != null)
                {
                    // Treat the drag as rotation only when horizontal movement is at least 80% of
                    // vertical movement. With dy = 10, dx = 8 rotates and dx = 7 is left to the
                    // scroll view.
                    if (Mathf.Abs(delta.x) >= Mathf.Abs(delta.y) * 0.8f)
                    {
                        // Speed is the fraction of the area width moved this frame, clamped to
                        // 0..1. It uses the full delta length, with the sign taken from x. For
                        // example, 60 px on a 600 px area gives 0.1.
                        speed = Mathf.Clamp(delta.magnitude / width, 0, 1);
                        direction = Mathf.Sign(delta.x);
                        speed *= direction;

                        // A pending restore would turn scrolling back on mid-drag, so it is
                        // cancelled.
                        if (restoreCoroutine != null)
                        {
                            StopCoroutine(restoreCoroutine);
                            restoreCoroutine = null;
                        }
                        disableVerticalScroll.vertical = false;
                    }
                    else
                    {
                        // For a mostly vertical drag, rotation eases out and scrolling comes back
                        // with no delay.
                        speed = RMath.EasedLerp(speed, 0, Time.deltaTime * 8.0f, EasingType.SinInOut);
                        RestoreScroll(0);
                    }
                }
                else
                {
                    speed = Mathf.Clamp(delta.magnitude / width, 0, 1);
                    direction = Mathf.Sign(delta.x);
                    speed *= direction;
                }

                if (InvertControl)
                {
                    speed = -1 * speed;
                }

                // Kept only while the button is held. On release it is cleared, so the next press
                // starts from a zero delta.
                oldPos = Input.mousePosition;
            }
            else
            {
                oldPos = null;
                speed = RMath.EasedLerp(speed, 0, Time.deltaTime * 8.0f, EasingType.SinInOut);
                if (disableVerticalScroll != null)
                {
                    // After release, scrolling returns after 0.2 s of real time.
                    RestoreScroll(0.2f);
                }
            }

            // Degrees per second = RotationSpeed * speed * 360. With the default 5 and a speed of
            // 0.1, that is 180°/s.
            CharacterCustomization.Instance.CurrentModel.Instance.transform.Find("CustomizationModel").Rotate(Vector3.up, RotationSpeed * speed * 360.0f * Time.deltaTime);
        }
    }

	/// <summary>
	/// Restaura el scroll tras determinado tiempo.
	/// </summary>
	/// <param name="time">Tiempo que debe transcurrir antes de restaurar el scrolling.</param>
	private void RestoreScroll(float time)
    {
		// Only one restore waits at a time. Calls made while one is pending are ignored, so the
		// first delay wins.
		if (restoreCoroutine == null)
		{
			restoreCoroutine = StartCoroutine(restore(time));
		}
	}

	/// <summary>
	/// Corrutina que realiza la restauración del scroll.
	/// </summary>
	/// <param name="time">El tiempo de espera antes de reactivar el scroll.</param>
	/// <returns></returns>
    private IEnumerator restore(float time)
    {
		// Real-time wait, so Time.timeScale does not stretch the delay.
		yield return new WaitForSecondsRealtime(time);
		disableVerticalScroll.vertical = true;
		// Cleared so a later RestoreScroll can start a new wait.
		restoreCoroutine = null;
	}

}
