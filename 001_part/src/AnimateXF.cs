using UnityEngine;

[RequireComponent(typeof(JALVANEXResetable))]
// Just does a translate animation over a number of seconds.
public class AnimateXF : MonoBehaviour, JALVANEXNotifyReset {
	public Vector3 m_translateSpeeds;
	public Vector3 m_rotationAxis = Vector3.up;
	public Space m_translateSpace;
	public Space m_rotationSpace;
	private Transform m_myTransform;

	public Vector3 m_scaleSpeeds = Vector3.zero;
	public float m_rotationSpeed;
	public float m_animTime;
	public bool m_bDestroyWhenDone;
	public Rigidbody m_rb;
        private bool m_initialEnabledState;
        private float m_initialAnimTime;

	// This is to help for stuff like buttons or other stuff that has indestructible parents, so we still get an animated
	// effect.
	public void OnReset() {
		enabled = m_initialEnabledState;
		// Restores the enabled state and the remaining time only. The transform is not put back.
		m_animTime = m_initialAnimTime;
	}

	void Start() {
		// Overwrites any inspector value with this object's own rigidbody.
		m_rb = rigidbody;
		m_initialEnabledState = enabled;
		m_initialAnimTime = m_animTime;
		m_myTransform = transform;
	}    

	void Update () {
		// Positional and rotational anim's can only be done for non rigidbodies here.
		if (null == m_rb) {
			if ( m_translateSpeeds != Vector3.zero)
				m_myTransform.Translate (m_translateSpeeds * Time.deltaTime, m_translateSpace);
			if ( m_rotationSpeed != 0.0f)
				m_myTransform.Rotate (m_rotationAxis, m_rotationSpeed * Time.deltaTime, m_rotationSpace);
		}
		if ( m_scaleSpeeds != Vector3.zero)
			m_myTransform.localScale += m_scaleSpeeds * Time.deltaTime;
		// An m_animTime of zero or less runs forever. Otherwise the script removes or disables
		// itself once the time counts down.
		if ( m_animTime > 0.0f) {
			m_animTime -= Time.deltaTime;
			if ( m_animTime <= 0.0f) {
				if ( m_bDestroyWhenDone) {
					JALVANEXResetable.Remove(gameObject);
				}
				else {
					enabled = false;
				}
			}
		}
	}

  void FixedUpdate() {
	if (null != m_rb) {
		if ( m_translateSpeeds != Vector3.zero) {
			var actualTranslate = m_translateSpace == Space.World ? m_translateSpeeds :
					m_myTransform.TransformDirection(m_translateSpeeds);
			// Inside FixedUpdate, Time.deltaTime gives the fixed step, so speeds stay per second.
			m_rb.MovePosition(m_myTransform.position + actualTranslate * Time.deltaTime);	
		}
		if ( m_rotationSpeed != 0.0f) {
			var actualAxis = m_rotationSpace == Space.Self ? m_rotationAxis : m_myTransform.InverseTransformDirection(m_rotationAxis);
			var rot = Quaternion.AngleAxis(m_rotationSpeed * Time.deltaTime, actualAxis);			
			m_rb.MoveRotation(m_myTransform.rotation * rot);
		}
	}
  }
}
