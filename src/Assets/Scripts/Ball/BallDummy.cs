/*
 * Stands in for the ball after it leaves its path. On its first hit after being enabled against
 * anything not tagged ground or net, it stops, jumps to BallSim's last bounce position and takes
 * BallSim's last bounce velocity. Every such hit raises BallCollidedPost. A net hit cuts its
 * velocity to 9%.
 */
using UnityEngine;
using Telvano.SS.Ball;

public class BallDummy : MonoBehaviour
{
    private Vector3 oldPos = Vector3.zero;
    private float Restitution = 0.9f;
    private bool firstCol = true;

    private void OnEnable()
    {
        firstCol = true;
        oldPos = transform.position;
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.transform.tag != "TAG_GROUND"
            && collision.transform.tag != "TAG_NET_COL")
        {
            Vector3 normal = Vector3.zero;
            SCEvents.Notify(SCEvents.SCEventTypes.BallCollidedPost);

            Vector3 dir = collision.contacts[0].normal;

            // If no bounce velocity has been recorded, the added change is zero, so the ball stays
            // stopped where it was placed.
            if (firstCol)
            {
                transform.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
                transform.GetComponent<Rigidbody>().velocity = Vector3.zero;

                if (BallSim.LastBouncePos != null)
                    transform.position = BallSim.LastBouncePos.Value;

                if (BallSim.LastBounceVel != null)
                {
                    normal = BallSim.LastBounceVel.Value;
                }

                firstCol = false;
                transform.GetComponent<Rigidbody>().AddForce(normal, ForceMode.VelocityChange);
            }

        }
        else if (collision.transform.tag == "TAG_NET_COL")
        {
            transform.GetComponent<Rigidbody>().velocity = transform.GetComponent<Rigidbody>().velocity * 0.09f;
        }
    }

    void FixedUpdate()
    {

    }

}
