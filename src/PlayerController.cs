/*
 * Drives the ball with input force and reports a coin pickup or a ground hit through static flags
 * that GameController polls. The rolling sound is static so GameController can pause and resume
 * it.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class PlayerController : MonoBehaviour {
    float directionX;
    Rigidbody rb;
    Behaviour halo;
    ParticleSystem ps;
    public static AudioSource ballRollingSound;

    /// <summary>
    /// Statics outlive scene loads, so Start resets these to keep a reloaded level from inheriting
    /// true values.
    /// </summary>
    public static bool gotCoin, fallen;

    void Start () {
        rb = GetComponent<Rigidbody>();
        halo = (Behaviour)gameObject.GetComponent("Halo");
        halo.enabled = false;
        ps = GetComponent<ParticleSystem>();
        ps.Stop();
        ballRollingSound = GetComponent<AudioSource>();

        gotCoin = false;
        fallen = false;
    }

    //move player
	void Update () {
        // Pitch follows speed, so a ball at rest is silent.
        ballRollingSound.pitch = rb.velocity.magnitude;

        Vector3 movement = new Vector3(CrossPlatformInputManager.GetAxis("Horizontal"), 0, CrossPlatformInputManager.GetAxis("Vertical"));
        // Each axis gives -1 to 1, scaled by 30 and by frame time.
        rb.AddForce(movement * Time.deltaTime * 30);

    }// update end

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.CompareTag("GoldCoin"))
        {
            // Destroying the coin stops its trigger from firing again.
            Destroy(col.gameObject);
             
            //ball stop
            rb.velocity = Vector3.zero;

            //particle effect
            halo.enabled = true;
            ps.Play();

            //changing state
            gotCoin = true;
        }

        else if (col.gameObject.CompareTag("ground"))
        {
            ballRollingSound.Pause();
            fallen = true;
        }
    }



}//class end
