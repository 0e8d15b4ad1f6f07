/*
 * Places a marker at the position stored in a JSON record, takes its Id from that record, and can
 * hide the child named Mesh.
 */
using UnityEngine;
using SimpleJSON;

public class TrainingPositionDummy : MonoBehaviour
{
    public int Id = 0;

    public void SetupFromJson(JSONClass jsonDesmarkPoint)
    {
        transform.position = SequenceMNG.ParseVector3(jsonDesmarkPoint["position"]);
        Id = int.Parse(jsonDesmarkPoint["Id"]);
    }
    
    public void Hide()
    {
        transform.Find("Mesh").gameObject.SetActive(false);
    }

}
