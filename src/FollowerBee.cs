/*
 * Moves a letter-carrying bee that either trails the bee ahead of it in a chain or flies off to a
 * point and is destroyed. Collect links it onto the chain through the shared static tail, so bees
 * line up in the order they were collected. Fly, FlyAway and Park start a timed flight that
 * overrides following, and SetLetter picks the letter sprite.
 */
using UnityEngine;

public class FollowerBee : MonoBehaviour
{
    public float offset = 3f;
    public Transform previousBee;
    public bool collected = false;
    public SpriteRenderer letterSpriteRenderer;
    public float flyAwaySpeed = 8f;
    public bool harmful;

    public GameObject child;

    [HideInInspector]
    public string letter;

    /// <summary>
    /// This is the last bee collected, shared by all followers, and the next bee to be collected
    /// follows it.
    /// </summary>
    public static Transform tail;

    bool flyAway = false;
    float startTime;
    float journeyLength;
    Vector3 flyToPosition;
    Vector3 viewDirection;

    void Update()
    {
        if (flyAway)
        {
            // The fraction grows with elapsed time. For example, with a distance of 8 and a speed
            // of 8 it reaches 1 after one second, and Lerp then lands on the target.
            float disCovered = (Time.time - startTime) * flyAwaySpeed;
            float fractionOfJourney = disCovered / journeyLength;

            transform.position = Vector3.Lerp(transform.position, flyToPosition, fractionOfJourney);

            child.transform.LookAt(flyToPosition + viewDirection, Vector3.back);
        }
        else
        {
            if (collected)
            {
                Vector3 a = previousBee.position;
                Vector3 b = transform.position;

                Vector3 diff = a - b;

                // The bee moves only when it is at least offset units behind, which keeps the gap.
                if (diff.magnitude >= offset)
                {
                    transform.position += diff.normalized * Time.deltaTime * MainBee.Instance.speed;
                    child.transform.LookAt(previousBee.position, Vector3.back);
                }
            }
        }
    }

    public void Collect()
    {
        if (collected)
        {
            return;
        }

        previousBee = tail;
        tail = transform;

        collected = true;
    }

    public void SetLetter(string letter)
    {
        this.letter = letter;
        letterSpriteRenderer.sprite = Assets.Instance.GetSpriteFromLetter(letter);
    }

    public void FlyAway(Vector3 flyTowards, float t = 1f)
    {
        Fly(flyTowards, t);
        letterSpriteRenderer.gameObject.SetActive(false);
    }

    public void Fly(Vector3 flyTowards, float t = 1f)
    {
        flyToPosition = flyTowards;
        flyAway = true;

        startTime = Time.time;
        journeyLength = Vector3.Distance(transform.position, flyTowards);

        Destroy(gameObject, t);
    }

    public void Park(Vector3 flyTowards, float t = 1f)
    {
        Fly(flyTowards, t);
        viewDirection = Vector3.left;
    }

    public void RewardCompletion()
    {
        Destroy(GetComponent<CircleCollider2D>());
        Destroy(gameObject);
    }
}
