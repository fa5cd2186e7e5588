/*
 * Adds particle effects to a UIProgressBar by listening to its onChange between OnEnable and
 * OnDisable. Awake caches the bar before OnEnable subscribes. A value of 0 destroys the trail
 * particle. A value of 1 spawns an explosion under m_explosionSource. Any nonzero value places the
 * particle along the bar and restarts a 2-second Timer. When the Timer finishes, emission stops
 * and a SelfDestroy component is added.
 */
using UnityEngine;

[RequireComponent(typeof(UIProgressBar))]
public class UIProgressBarFX : MonoBehaviour
{
    [SerializeField]
    private GameObject m_particlePrefab;

    [SerializeField]
    private GameObject m_explosionPrefab;

    [SerializeField]
    private Transform m_explosionSource;

    private GameObject m_particle;
    private UIProgressBar m_progress;
    private EventDelegate m_progressChangeEvent;
    private ZenvaVio.Timer m_timer;

    private void OnProgressBarChange()
    {
        if ( null == m_progress )
        {
            return;
        }

        if (m_progress.value == 0f)
        {
            // At zero, the particle is removed immediately and nothing else runs.
            DestroyImmediate(m_particle);
            return;
        }
        
        if (m_progress.value == 1f)
        {
            GameObject burst = Instantiate(m_explosionPrefab) as GameObject;
            // The explosion is parented to the source and zeroed on local X and Y, which centres
            // it there.
            burst.transform.parent = m_explosionSource;
            burst.transform.SetLocalX(0);
            burst.transform.SetLocalY(0);
        }

        // Instantiate a particle if it's not exist, and make it be the child of progress bar.
        if( null == m_particle )
        {
            m_particle = Instantiate(m_particlePrefab) as GameObject;
            m_particle.transform.parent = this.transform;
        }

        if (null != m_particle)
        {
            // Set the position of particle. 
            // Lerp is for offset the start(value == 0) and end position(value == 1) of it.
            float xPos = Mathf.Lerp( 10f, m_progress.backgroundWidget.width - 10, m_progress.value );
            m_particle.transform.SetLocalX( xPos );
        
            if (null != m_timer)
            {
                // Every change restarts the 2-second countdown, so the particle keeps emitting
                // while the bar keeps moving.
                m_timer.CountDown(2f);
                m_timer.enabled = true;
            }
        }
    }

    private void OnTimerDone()
    {
        if (null != m_particle)
        {
            m_particle.particleSystem.enableEmission = false;
            m_particle.AddComponent<SelfDestroy>();
        }
    }

    private void OnEnable()
    {
        if ( null != m_progress )
        {
            m_progress.onChange.Add(m_progressChangeEvent);
        }
    }

    private void OnDisable()
    {
        if (null != m_progress)
        {
            m_progress.onChange.Remove(m_progressChangeEvent);
        }
    }

    private void Awake()
    {
        m_progress = GetComponent<UIProgressBar>();
        m_progressChangeEvent = new EventDelegate(OnProgressBarChange);
        // AddMissingComponent reuses any Timer already on the object instead of adding a second
        // one.
        m_timer = NGUITools.AddMissingComponent<ZenvaVio.Timer>(this.gameObject);
        m_timer.onFinishCallback += OnTimerDone;
    }
}
