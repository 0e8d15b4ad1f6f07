using System.Collections;
using UnityEngine;

namespace Telvano
{
    // The first run's 3D line-up of characters: a tap on one selects it (camera turns and zooms to it, CharacterSelected is sent),
    // GoBack returns to the line-up. The characters are the children of the sibling "DinamicGeometry", each with a collider.
    public class CharacterSelection : MonoBehaviour
    {
        public CharacterSelectionCamera camera;
        public Transform defaultLookAt;
        public float ZoomIn = 30f;
        public float ZoomOut = 50f;
        public float ZoomTime = 0.5f;

        public int SelectedID { get; private set; }

        bool m_ignoreInput;

        public void SetIgnoreInput(bool ignore)
        {
            m_ignoreInput = ignore;
        }

        void Update()
        {
            if (m_ignoreInput || !Input.GetMouseButtonDown(0))
                return;
            RaycastHit hit;
            if (!Physics.Raycast(camera.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), out hit))
                return;
            Transform characters = transform.parent.Find("DinamicGeometry");
            for (Transform t = hit.collider.transform; t != null; t = t.parent)
                for (int i = 0; i < characters.childCount; i++)
                    if (characters.GetChild(i) == t)
                    {
                        Select(i, t);
                        return;
                    }
        }

        void Select(int id, Transform character)
        {
            SelectedID = id;
            camera.LookAtTarget = character;
            StartCoroutine(UpdateFOV(ZoomIn));
            SCEvents.Notify(SCEvents.SCEventTypes.CharacterSelected);
        }

        public void GoBack()
        {
            camera.LookAtTarget = defaultLookAt;
            StartCoroutine(UpdateFOV(ZoomOut));
        }

        public IEnumerator UpdateFOV(float fov)
        {
            Camera view = camera.GetComponent<Camera>();
            float from = view.fieldOfView;
            for (float t = 0f; t < ZoomTime; t += Time.deltaTime)
            {
                view.fieldOfView = Mathf.Lerp(from, fov, t / ZoomTime);
                yield return null;
            }
            view.fieldOfView = fov;
        }
    }
}
