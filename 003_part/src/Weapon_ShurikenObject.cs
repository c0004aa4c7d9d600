using UnityEngine;

/// <summary>
/// Handles the logic and FX for shuriken physical representations.
/// It is thrown with a direction, speed, and start position as arguments.
/// </summary>
public class Weapon_ShurikenObject : MonoBehaviour
{
    /// <summary>
    /// The speed the shuriken should rotate on the z axis at.
    /// </summary>
    public float m_rotateSpeed = 4.0f;
    /// <summary>
    /// How random should the initial orientation of the shuriken be?
    /// </summary>
    public float m_randomOrientRange = 30.0f;

    public Transform m_visualObject;
    /// <summary>
    /// Rotate the shuriken around when thrown, similar to existing game.
    /// </summary>
    public bool m_rotateWithScreenPos;

    //runtime:
    private Vector3 m_dir;
    private float m_speed;
    private float m_rotate;
    //visual FX
    private Vector3 m_origRot;
    private Quaternion m_baseOrigRot;
    
    /// <summary>
    /// Starts idle with its collider off, so it neither moves nor cuts fish until Throw is called.
    /// </summary>
    void Start()
    {
        //initialize
        enabled = false;
        collider.enabled = false;
        m_origRot = m_visualObject.localRotation.eulerAngles;
        // The rotation at start is kept so that every throw tilts from the same base rather than
        // adding up earlier tilts.
        m_baseOrigRot = this.transform.rotation;
    }

    /// <summary>
    /// Call this method to throw the shuriken physically on screen.
    /// </summary>
    public void Throw(Vector3 startPos, Vector3 dir, float speed)
    {
        transform.position = startPos;
        transform.rotation = m_baseOrigRot;
        // Only leftward throws get the extra tilt, scaled from dir.x. For example, dir.x = -0.5
        // shifts the random range from 0..30 to 5..35 degrees.
        float rx = (m_rotateWithScreenPos && dir.x < 0) ? -dir.x * 10.0f : 0.0f;
        transform.Rotate(0.0f, 0.0f, Random.Range(rx, m_randomOrientRange + rx), Space.Self);
        m_dir = dir;
        m_speed = speed;
        enabled = true;
        collider.enabled = true;
    }

    /// <summary>
    /// Move the shuriken/frisbee along its trajectory
    /// </summary>
    void Update()
    {
        Vector3 newPos = transform.position + m_dir * m_speed * Time.deltaTime;
        // Once a step would pass the background's z, the shuriken stops and its spin is reset. The
        // position is not moved, so the last step is never taken.
        if (newPos.z > MonoSingleton<BGManager>.Instance.transform.position.z)
        {
            enabled = false;
            collider.enabled = false;
            m_visualObject.localRotation = Quaternion.Euler(m_origRot);
        }
        else
        {
            transform.position = newPos;

            //spin
            m_rotate += Time.deltaTime * m_rotateSpeed;
            // The spin goes on the visual child's y axis and keeps its start x and z, so the root
            // transform used for movement is not affected.
            m_visualObject.localRotation = Quaternion.Euler(m_origRot.x, m_rotate, m_origRot.z);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // This assumes anything that enters the trigger has a Fish component. Otherwise fish is
        // null and the call throws.
        Fish fish = other.gameObject.GetComponent<Fish>();
        fish.SlicedAt(transform.position, m_dir);
    }
}
