/*
 * When a Player-tagged object enters a Follower-tagged trigger, it stops colliding with it and
 * reports that bee to the game controller.
 */
using UnityEngine;

public class CollisionChecker : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(gameObject.tag == "Player" && collision.tag == "Follower")
        {
            Physics2D.IgnoreCollision(collision, GetComponent<Collider2D>());
            GameController.Instance.CollideWithBee(collision.gameObject);
        }
    }
}
