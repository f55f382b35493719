/*
 * Keeps an effect object alive until its legacy emitter, its child particle systems and, with
 * sound effects on, its audio have all finished, then deactivates or destroys it. Each Update
 * returns early while any of these is still running.
 */
using UnityEngine;

public class FXKeepAliveWithSound : MonoBehaviour {
    public bool m_bOnlyDisable;

    ParticleSystem[] m_systems;

    void Awake() {
        m_systems = GetComponentsInChildren<ParticleSystem>();
    }

    void Update() {
        if(particleEmitter != null) {
            if(particleEmitter.emit) {
                if(OptionsHandler.IsSFXOn) {
                    ParticleAnimator pa = GetComponent<ParticleAnimator>();
                    // Turning off the animator's autodestruct and stopping emission lets the
                    // remaining particles and sound finish before this script removes the object;
                    // with sound effects off the script disables itself instead.
                    if(pa != null && pa.autodestruct) {
                        pa.autodestruct = false;
                        particleEmitter.emit = false;
                    }
                }
                else {
                    // SFX is off, don't bother with pausing the emitter and waiting for the particles to be gone
                    enabled = false;
                }
                return;
            }
            else if(particleEmitter.particleCount > 0) {
                return;
            }
        }
        if(m_systems != null) {
            foreach(ParticleSystem system in m_systems) {
                if(system.IsAlive()) {
                    return;
                }
            }
        }
        if(audio != null && audio.isPlaying && OptionsHandler.IsSFXOn) {
            return;
        }

        if(m_bOnlyDisable) {
            gameObject.SetActiveRecursively(false);
        }
        else {
            Destroy(gameObject);
        }
    }
}
