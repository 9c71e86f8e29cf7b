using UnityEngine;

/// <summary>
/// Advances the particle system by unscaled time each frame while play is set, so it keeps
/// animating when Time.timeScale is 0.
/// </summary>
public class UnscaledTimeParticle : MonoBehaviour {
    private ParticleSystem particles;

    public bool play = true;

    private void Awake() {
        particles = gameObject.GetComponent<ParticleSystem>();
    }

    private void Update() {
        if(play) {
            // Each call adds this frame's time, including child systems, without restarting.
            particles.Simulate(Time.unscaledDeltaTime, true, false);
        }
    }
}
