/*
 * A level ball that, when a character hits it, bounces up and forward, makes a kickable character
 * kick, spawns a hit effect that follows the character, and plays a kick sound. It can show a
 * friend's picture, and Reset returns it to a frozen, visible state for reuse.
 */
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
[RequireComponent(typeof(ObjectBouncing))]
public class KickOffBall : LevelObject {

	[SerializeField] Renderer m_fbPicture;
	[SerializeField] SelfDestroy m_hitFxPrefab;
    [SerializeField] string m_kickSfx = string.Empty;

    public Texture friendTexture
    {
        set {
            if (null != m_fbPicture)
                m_fbPicture.sharedMaterial.mainTexture = value;
        }
    }

	// Use this for initialization
	protected override void Awake () {
        base.Awake();

        this.enabled = false;
	}

    public void Reset()
    {
        Show();
        collider.enabled = true;
        rigidbody.useGravity = false;
        // Turning off gravity, making the body kinematic and freezing all axes hold the ball where
        // it is placed.
        rigidbody.isKinematic = true;
        rigidbody.constraints = RigidbodyConstraints.FreezeAll;
        cachedTransform.rotation = Quaternion.identity;
    }
	
    override protected void OnCollideWithCharacter(GameCharacter _character, CollisionInfo _collisionInfo)
    {
        ObjectBouncing bounce = this.gameObject.GetComponent<ObjectBouncing>();
        bounce.Bounce(Vector3.zero, new Vector3(0.0f, 0.3f, 1.0f).normalized, Vector3.zero);

        if (_character is IKickable)
        {
            (_character as IKickable).Kick();
        }

        if (null != m_hitFxPrefab)
        {
           SelfDestroy fx = (SelfDestroy)Instantiate(m_hitFxPrefab);
           // Adding the ball's position keeps the prefab's own position as an offset from the
           // ball. Parenting to the character then carries the effect along with it.
           fx.transform.position += cachedTransform.position;
           fx.transform.parent = _character.cachedTransform;
        }
        SoundPlayer.PlaySfx(m_kickSfx);
    }
}
