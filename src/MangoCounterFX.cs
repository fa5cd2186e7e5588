/*
 * Runs two particles around the edge of a container widget. OnEnable fades the container glow in
 * and spawns both particles at the container's top-left corner, the second after the time the
 * first needs to cover half the perimeter. Update moves the first one clockwise and mirrors the
 * second through the centre. OnDisable fades the glow out and destroys both particles.
 */
using UnityEngine;
using System.Collections;
using ZenvaVio;

public class MangoCounterFX : MonoBehaviour
{
	enum Dir
	{
		Up = 0,
		Right,
		Down, 
		Left,
		Max
	}

	struct ParticleMove
	{
		public GameObject gameObject;
		public Dir dir;
		
		public void NextDir()
		{
			// Advances clockwise and wraps: Left (3) + 1 = 4, and 4 % Max (4) = 0, which is Up.
			dir = (Dir)(((int)dir + 1) % (int)Dir.Max);
		}
	}

	[SerializeField]
	private UIWidget	m_container;
	[SerializeField]
	private GameObject	m_particlePrefab;
	[SerializeField]
	private UISprite	m_containerGlow;

	private ParticleMove[]	m_particles = new ParticleMove[2];   
	private float			m_speed = 0.5f;
	private float			m_delay = 1.0f;

	void OnEnable()
	{
		if(null == m_container)
		{
			return;
		}

		UIRoot root = NGUITools.FindInParents<UIRoot>(transform);

		if(null == root)
		{
			return;
		}

		// Translate moves in world units, so the widget-unit half perimeter is scaled by the
		// root's scale: 200 + 100 at scale 0.0025 is 0.75, and 0.75 / 0.5 gives m_delay = 1.5
		// seconds.
		float halfPerimeter = (m_container.width+m_container.height ) * root.transform.localScale.z;
		m_delay =  halfPerimeter / m_speed;

		// Started by name so OnDisable can stop it by name.
		StartCoroutine("StartParticles");
	}

	IEnumerator StartParticles()
	{
		if(null != m_containerGlow)
		{
			TweenAlpha.Begin(m_containerGlow.gameObject, 0.5f, 1.0f);		
		}

		for(int i=0; i< m_particles.Length; i++)
		{
			if(null == m_container)
			{
				yield break;
			}

			m_particles[i].gameObject = Instantiate(m_particlePrefab) as GameObject;
			m_particles[i].gameObject.transform.parent = m_container.transform;
			// The path spans x from 0 to width and y from -height/2 to height/2. A leader starting
			// here in Up clamps at once and turns Right along the top edge.
			m_particles[i].gameObject.transform.localPosition = new Vector3(0.0f, m_container.height*0.5f, -0.5f);

			yield return new WaitForSeconds(m_delay);
		}
	}

	void OnDisable()
	{
		StopCoroutine("StartParticles");

		if(null != m_containerGlow)
		{
			TweenAlpha.Begin(m_containerGlow.gameObject, 0.2f, 0.0f);		
		}

		foreach(ParticleMove p in m_particles)
		{
			if(null == p.gameObject)
			{
				continue;
			}

			Destroy(p.gameObject);
		}
	}

	void Update()
	{
		if(null == m_container)
		{
			return;
		}

		for(int i=0; i< m_particles.Length; i++)
		{
			if(null == m_particles[i].gameObject)
			{
				continue;
			}

			if(i != 0)
			{
				// follow
				Transform leader = m_particles[0].gameObject.transform;
				Transform follower = m_particles[i].gameObject.transform;

				if(m_particles[0].dir == Dir.Left || m_particles[0].dir == Dir.Right)
				{
					// Reflects the leader through the container's centre, copying only the
					// coordinate that changes on the leader's current edge.
					follower.SetLocalX( m_container.width - leader.localPosition.x );
				}
				else
				{
					follower.SetLocalY( -leader.localPosition.y );
				}
			}
			else
			{
				// leader
				Transform leader = m_particles[i].gameObject.transform;
				Dir dir = m_particles[i].dir;
				float speed = Time.deltaTime * m_speed;

				switch(dir)
				{
				case Dir.Right:
					
					leader.Translate(speed, 0, 0);
					
					if(leader.localPosition.x >= m_container.width)
					{
						leader.SetLocalX( m_container.width );
						m_particles[i].NextDir ();
					}

					break;

				case Dir.Down:
					
					leader.Translate(0, -speed, 0);
					
					if(leader.localPosition.y <= -m_container.height*0.5f)
					{
						leader.SetLocalY( -m_container.height*0.5f);
						m_particles[i].NextDir ();
					}

					break;
					
				case Dir.Left:
					
					leader.Translate(-speed, 0, 0);
					
					if(leader.localPosition.x <= 0.0f)
					{
						leader.SetLocalX( 0.0f );
						m_particles[i].NextDir ();
						// This return also skips the follower's update for this frame.
						return;
					}

					break;
					
				case Dir.Up:
					
					leader.Translate(0, speed, 0);
					
					if(leader.localPosition.y >= m_container.height*0.5f)
					{
						leader.SetLocalY( m_container.height*0.5f );
						m_particles[i].NextDir ();
						return;
					}

					break;
				}
			}
		}
	}
}
