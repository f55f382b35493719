using UnityEngine;

/*
 * AnimateCurveXF is a Unity script that animates a gameObject's position and color as defined by curves on the inspector.
*/

[RequireComponent(typeof(JALVANEXResetable))]
public class AnimateCurveXF : MonoBehaviour, JALVANEXNotifyReset {
	/// <summary>
	/// The animate time. Total time in seconds to do a forward cycle. We do ping pong, so we'll end up at m_targetPosition/m_targetColor halfway through that time.
	/// </summary>
	public float m_animTime = 1;
	/// <summary>
	/// The target position of the animation trajectory. The official start position is whatever the current position is when Start() is called by Unity.
	/// </summary>
	public Vector3 m_targetPosition;
	/// <summary>
	/// The number of times to do the cycle. Despite the name, it's more like number of cycles instead of loop times. If set to zero, then the cycle will repeat forever.
	/// </summary>
	public int m_numLoopTimes;
	/// <summary>
	/// The destroy on complete flag. Destroy the gameObject when the cycle completes (if looping is set, destroy when done looping).
	/// </summary>
	public bool m_destroyOnComplete;

	[HideInInspector]
	public bool m_usePosition = true;
	[HideInInspector]
	public bool m_useScale = true;
	[HideInInspector]
	public bool m_useColor = true;

	/// <summary>
	/// The target color of the animation trajectory. The official start color is whatever the current color is when Start() is called by Unity.
	/// </summary>
	public Color m_targetColor;
	/// <summary>
	/// The target local scale of the animation trajectory. The official start scale is whatever the current localScale is when Start() is called by Unity.
	/// </summary>
	public Vector3 m_targetLocalScale = Vector3.one;

	/// <summary>
	/// The position curve that defines the position between m_targetPosition and m_initialPosition over time.
	/// </summary>
	[HideInInspector]
	public AnimationCurve m_positionCurve = new AnimationCurve(new Keyframe(0,0), new Keyframe(1,1));

	/// <summary>
	/// The scale curve that defines the local scale between m_targetLocalScale and m_initialLocalScale over time.
	/// </summary>
	[HideInInspector]
	public AnimationCurve m_scaleCurve = new AnimationCurve(new Keyframe(0,0));
	/// <summary>
	/// The color curve that defines the color between m_targetColor and m_initialColor over time.
	/// </summary>
	[HideInInspector]
	public AnimationCurve m_colorCurve = new AnimationCurve(new Keyframe(0,0));
	private Vector3 m_initialPosition;
	private Vector3 m_initialLocalScale = Vector3.one;
	private bool m_initialEnabledState;
	private Color m_initialColor;
	/// <summary>
	/// The current time of the animation.
	/// </summary>
	private float m_time;

	// This is to help for stuff like buttons or other stuff that has indestructible parents, so we still get an animated
	// effect.
	public void OnReset() {
		// Restores the enabled state and restarts time. The start pose and colour captured in
		// Start are kept.
		enabled = m_initialEnabledState;
		m_time = 0;
	}

	protected virtual Material materialLocation {
		get {
			return renderer != null ? renderer.material : null;
		}
	}

	private Transform m_myTransform;
	private Rigidbody m_rb;
	// Use this for initialization
	void Start () {
		m_rb = rigidbody;
		m_myTransform = transform;
		m_material = materialLocation;
		// A material without _Color counts as none. Start then turns colour animation off, so the
		// color setter never writes to a null material.
		if((m_material != null) && !m_material.HasProperty ("_Color"))
			m_material = null;

		m_initialEnabledState = enabled;
		m_time = 0;

		m_initialPosition = m_myTransform.position;
		m_initialLocalScale = m_myTransform.localScale;
		// Without a material this records white, but m_useColor is cleared below, so it is never
		// applied.
		m_initialColor = color;
	
		if(m_material == null)
			m_useColor = false;
	}

	private Material m_material;
	protected Color color {
		get {
			return m_material != null ? m_material.color : Color.white;
		}

		set {
			if (m_useColor) {
				m_material.color = value;
			}
		}
	}
	
	protected Vector3 position {
		set {
			if ( m_usePosition) {
				// Rigidbodies move through MovePosition, which FixedUpdate drives.
				if(m_rb != null)
					m_rb.MovePosition(value);
				else
					m_myTransform.position = value;
			}
		}
	}
	
	protected Vector3 localScale {
		set {
			if ( m_useScale)
				m_myTransform.localScale = value;
		}
	}
	
	void Update() {
		m_time += Time.deltaTime;

		// A count of zero or less loops forever. Otherwise animation stops once m_animTime *
		// m_numLoopTimes seconds have passed.
		if ( m_numLoopTimes > 0 && m_time > m_animTime * m_numLoopTimes) {
			// Clamp and Stop.
			float evalMod = (((m_numLoopTimes%2) <= 0 ? 2 : 1)) - 0.0000001f;
			// The final pose is sampled just below the end of the last cycle: curve time near 1
			// for odd counts, near 2 for even counts. This also runs for rigidbodies.
			position = Vector3.Lerp(m_initialPosition, m_targetPosition, Mathf.Clamp01(m_positionCurve.Evaluate(evalMod)));
			localScale = Vector3.Lerp (m_initialLocalScale, m_targetLocalScale, Mathf.Clamp01(m_scaleCurve.Evaluate(evalMod)));
			color = Color.Lerp (m_initialColor, m_targetColor, Mathf.Clamp01(m_colorCurve.Evaluate(evalMod)));
			// Disabling instead of destroying lets OnReset start the animation again.
			if ( m_destroyOnComplete) 
				JALVANEXResetable.Remove(gameObject);
			else
				enabled = false;
		} else {
		   // Ping pong, so 2.0 * m_animTime = full time.
		   if (null != m_rb) {
			// With a rigidbody, Update only advances m_time and FixedUpdate applies the pose.
			return;
		   }
		   if ( m_numLoopTimes <= 0) {
			// Endless looping wraps time into one 2 * m_animTime cycle, e.g. with m_animTime 1,
			// time 4.3 becomes 0.3. m_animTime must be above zero for this loop to end.
			while (m_time > 2.0f * m_animTime) {
				m_time -= 2.0f * m_animTime;
			}
		   }
		   // Ping pong, where 0.0 means at initial values, and 1.0 means at target position [based on animate time].
		   float animDelta =  m_time / m_animTime;
		   // animDelta runs from 0 to 2 per cycle and grows past that for finite loops. Curve wrap
		   // modes decide the values beyond the last key, and Clamp01 keeps each lerp between the
		   // initial and target values.
		   localScale = Vector3.Lerp (m_initialLocalScale, m_targetLocalScale, Mathf.Clamp01(m_scaleCurve.Evaluate(animDelta)));
		   color = Color.Lerp (m_initialColor, m_targetColor, Mathf.Clamp01(m_colorCurve.Evaluate(animDelta)));
		   position = Vector3.Lerp(m_initialPosition, m_targetPosition, Mathf.Clamp01(m_positionCurve.Evaluate(animDelta)));


		}				
	}

	void FixedUpdate() {
		if ( ! (null != m_rb) ) {
			return;
		}
		// Stops moving once the finite loop time is reached. Update then applies the final pose.
		if ( m_numLoopTimes <= 0 || m_time < m_animTime * m_numLoopTimes) {
			// Ping pong, so 2.0 * m_animTime = full time.
			if ( m_numLoopTimes <= 0) {
				while (m_time > 2.0f * m_animTime) {
					m_time -= 2.0f * m_animTime;
				}
			}
			// Ping pong, where 0.0 means at initial values, and 1.0 means at target position [based on animate time].
			float animDelta =  m_time / m_animTime;
			localScale = Vector3.Lerp (m_initialLocalScale, m_targetLocalScale, Mathf.Clamp01(m_scaleCurve.Evaluate(animDelta)));
			color = Color.Lerp (m_initialColor, m_targetColor, Mathf.Clamp01(m_colorCurve.Evaluate(animDelta)));
			position = Vector3.Lerp(m_initialPosition, m_targetPosition, Mathf.Clamp01(m_positionCurve.Evaluate(animDelta)));
		}
	}

}
