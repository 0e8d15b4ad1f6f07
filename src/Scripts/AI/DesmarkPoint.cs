/*
 * Saves and restores a marker's world position and Id as JSON; GetJson renumbers the point first
 * when given a non-negative id.
 */
using UnityEngine;
using SimpleJSON;

public class DesmarkPoint : MonoBehaviour
{
    internal int Id = 0;

    public JSONClass GetJson(int id = -1)
    {
        // Negative ids, including the default -1, keep the current Id.
        if (id >= 0)
        {
            Id = id;
        }
        JSONClass jsonDesmarkPoint = new JSONClass();
        jsonDesmarkPoint.Add("position", transform.position.ToString());
        jsonDesmarkPoint.Add("Id", Id + string.Empty);
        return jsonDesmarkPoint;
    }

    public void SetupFromJson(JSONClass jsonDesmarkPoint)
    {
        transform.position = SequenceMNG.ParseVector3(jsonDesmarkPoint["position"]);
        Id = int.Parse(jsonDesmarkPoint["Id"]);
    }
}
