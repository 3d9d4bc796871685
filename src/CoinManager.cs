/*
 * Runs one launched coin until it is either potted or counted as a miss. AddVelocity starts the
 * coin and arms Update, which waits for the body to come to rest and then starts CoinHasStopped;
 * that coroutine reports a miss to GameManager unless the coin has landed in the meantime. The
 * trigger callbacks keep a list of overlapping colliders tagged "Potable", collect stars and play
 * contact sounds. OnTriggerStay2D counts coinStayTime down until SuccessfullyPotted picks the
 * nearest potable and reports a pot. Both outcomes make the body static and disable the component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoinManager : MonoBehaviour
{
    private Rigidbody2D myBody;
    /// <summary>
    /// Seconds the coin must spend inside potable triggers to count as potted. OnTriggerStay2D
    /// subtracts from it and nothing restores it, so with the default of 1, 0.6 s in one potable
    /// and 0.4 s in another also lands the coin.
    /// </summary>
    [SerializeField] private float coinStayTime = 1f;

    [SerializeField] private bool hasLanded;
    [SerializeField] private bool hasStopped;
    /// <summary>
    /// Set by AddVelocity. Until then Update ignores the resting body, so an unlaunched coin never
    /// reports a miss.
    /// </summary>
    [SerializeField] public bool hasLaunched;
    /// <summary>
    /// Latches so that the stop check and CoinHasStopped run at most once per coin.
    /// </summary>
    [SerializeField] private bool hasZeroVelocity;
    public bool touchedFirstTime;

    /// <summary>
    /// Potable colliders the coin overlaps right now. OnTriggerExit2D removes entries, and the list
    /// stops changing once hasLanded is set.
    /// </summary>
    private List<GameObject> allTriggers = new List<GameObject>();

    public List<GameObject> starsCollected = new List<GameObject>();

    private void Awake()
    {
        myBody = GetComponent<Rigidbody2D>();
    }

    public void AddVelocity(Vector3 velocity)
    {
        myBody.velocity = velocity;
        // The spin comes from the product of the launch components: (3, 4) gives a torque of 12
        // and (-3, 4) gives -12, so flicks to either side spin in opposite directions.
        myBody.AddTorque((velocity.x * velocity.y));
        hasLaunched = true;
     
    }
    private void Update()
    {
        if (hasLanded == false && hasZeroVelocity == false && hasLaunched == true)
        {
            // Compares squared speed so no square root is needed; 0.00001 squared corresponds to a
            // speed of about 0.0032 units per second.
            if (myBody.velocity.x * myBody.velocity.x + myBody.velocity.y * myBody.velocity.y <= 0.00001f)
            {
                myBody.velocity = Vector3.zero;
                hasZeroVelocity = true;
                StartCoroutine(CoinHasStopped());
            }
        }
    }

    IEnumerator CoinHasStopped()
    {
        // The delay is read when the coroutine starts, so time already spent in a potable trigger
        // shortens it. With the default 1 and no potable contact, the wait is 2 seconds.
        yield return new WaitForSeconds(coinStayTime + 1);
        // A coin that landed during the wait is already handled by SuccessfullyPotted, so no miss
        // is reported for it.
        if(hasLanded == false)
        {
            hasStopped = true;
            myBody.bodyType = RigidbodyType2D.Static;
            GameManager._instance.FailedToPot();
            // Disabling the component stops Update from running the stop check again.
            enabled = false;
        }
    }

    private void SuccessfullyPotted(GameObject collidedWith)
    {
        TriggerReaction triggerReaction = null;

        int selectedIndex = 0;
        // With two or more overlapping potables, the nearest one wins. For distances 2.0, 0.5 and
        // 1.2 the loop selects index 1; on a tie, the strict less-than keeps the earlier entry.
        if (allTriggers.Count > 1)
        {
            float minDis = Vector3.Distance(transform.position, allTriggers[0].transform.position);
            for (int i = 0; i < allTriggers.Count; i++)
            {
                if(Vector3.Distance(transform.position, allTriggers[i].transform.position) < minDis)
                {
                    minDis = Vector3.Distance(transform.position, allTriggers[i].transform.position);
                    selectedIndex = i;
                }
            }
            // Turns off the chosen potable's collider before its reaction fires.
            allTriggers[selectedIndex].GetComponent<Collider2D>().enabled = false;
            triggerReaction = allTriggers[selectedIndex].GetComponent<TriggerReaction>();
        }
        else
        {
            // With zero or one tracked potable, the collider whose countdown finished supplies the
            // reaction.
            triggerReaction = collidedWith.GetComponent<TriggerReaction>();
        }

        // Potables without a TriggerReaction component are still counted as a pot.
        if(triggerReaction != null)
        {
            triggerReaction.SuccessfullyTriggered();
        }

        // The coin is parented to the collider that finished the countdown, which is not
        // necessarily the nearest potable selected above.
        transform.SetParent(collidedWith.transform);
        myBody.bodyType = RigidbodyType2D.Static;
        GameManager._instance.SuccessfullyPotted();
        enabled = false;
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (touchedFirstTime == false)
        {
            touchedFirstTime = true;
            // The camera stops following on the first trigger contact of any kind, including
            // stars.
            CameraController._instance.StopFollowingCoin();
        }
        

        if(collider.tag == "Potable" && hasLanded == false)
        {
            if(!allTriggers.Exists(x => x == collider.gameObject))
            {
                allTriggers.Add(collider.gameObject);
            }
        }
        if (collider.tag == "Star")
        {

            // Stars are matched by instance ID, so touching the same star again within this frame
            // does not count it twice.
            if (!starsCollected.Exists(x => x.GetInstanceID() == collider.gameObject.GetInstanceID()))
            {
                starsCollected.Add(collider.gameObject);
                Destroy(collider.gameObject);
                // AddStar runs before EarnedAStar because EarnedAStar reads the raised count to
                // choose which HUD slot to fill.
                GameManager._instance.AddStar();
                // Destroy takes effect at the end of the frame, so the star's position can still
                // be read here.
                UIManager._instance.EarnedAStar(collider.transform.position);
            }
        }
        else
        {
            // Contact with any trigger other than a star stops the spin sound that GameController
            // started.
            SoundManager._instance.Stop("CoinSpin");
        }

        NameHolderScript nh = collider.GetComponent<NameHolderScript>();
        if(nh != null)
        {
            // Each EnvObjectNames value maps to one clip name in SoundManager, and objects without
            // a NameHolderScript stay silent.
            if(nh.myName == EnvObjectNames.Balloon)
            {
                SoundManager._instance.Play("CoinWithBalloon");
            }
            if(nh.myName == EnvObjectNames.Bottle)
            {
                SoundManager._instance.Play("CoinWithBottle");
            }
            if (nh.myName == EnvObjectNames.File)
            {
                SoundManager._instance.Play("CoinWithFile");
            }
            if (nh.myName == EnvObjectNames.Glass)
            {
                SoundManager._instance.Play("CoinWithGlass");
            }
            if (nh.myName == EnvObjectNames.Lamp)
            {
                SoundManager._instance.Play("CoinWithLamp");
            }
            if (nh.myName == EnvObjectNames.Ruler)
            {
                SoundManager._instance.Play("CoinWithRuller");
            }
            if (nh.myName == EnvObjectNames.Stepler)
            {
                SoundManager._instance.Play("Stepler");
            }
            if (nh.myName == EnvObjectNames.Table)
            {
                SoundManager._instance.Play("CoinWithTable");
            }
            if (nh.myName == EnvObjectNames.Tennis)
            {
                SoundManager._instance.Play("Tennis");
            }
            if (nh.myName == EnvObjectNames.Star)
            {
                SoundManager._instance.Play("GettingStar");
            }
            if(nh.myName == EnvObjectNames.Floor)
            {
                SoundManager._instance.Play("CoinWithFloor");
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collider)
    {
        if (collider.tag == "Potable" && hasLanded == false)
        {
            if (allTriggers.Exists(x => x == collider.gameObject))
            {
                // Leaving a potable drops it from the nearest-pick candidates, though time already
                // counted off coinStayTime is kept.
                allTriggers.Remove(collider.gameObject);
            }
        }
    }

    private void OnTriggerStay2D(Collider2D collider)
    {
        if(collider.gameObject.tag == "Potable" && hasLanded == false)
        {
            // The countdown runs per stay callback, and inside physics callbacks Time.deltaTime
            // returns the fixed timestep.
            coinStayTime -= Time.deltaTime;
            if(coinStayTime <= 0)
            {
                // hasLanded is set before SuccessfullyPotted so that further stay, enter and exit
                // calls stop touching the potable list and countdown.
                hasLanded = true;
                SuccessfullyPotted(collider.gameObject);
            }
            
        }
    }

}
