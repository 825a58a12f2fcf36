/*
 * Eases m_Target's local position from a start point toward m_TargetTarget's local position, using
 * a smoothstep curve over a time window. SetTargetTargetPosition starts a new move. Its length
 * grows from the time left in the previous move: the more time was left, the shorter the new move.
 * SetNewTarget and ResetTarget move and reparent the container between another transform and its
 * original parent.
 */
using UnityEngine;

public class LeadingCameraTarget : MonoBehaviour
{
	[SerializeField]
	private float m_MoveTime;
	private float m_EffectiveMoveTime;
	private float m_Timer;
	[SerializeField]
	private Transform m_TargetTarget;
	[SerializeField]
	private Transform m_Target;
	[SerializeField]
	private Transform m_TargetContainer;

	private Transform _originalParent;

	private Vector3 m_StartPos;
	private Vector3 m_Offset;
	private float m_Ratio;
	
	// Use this for initialization
	void Start ()
	{
		m_Offset = m_TargetTarget.localPosition;
		m_Timer = Time.time;
		// The first move runs for half of m_MoveTime.
		m_EffectiveMoveTime = m_MoveTime / 2;
		_originalParent = m_TargetContainer.parent;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// InverseLerp clamps, so the ratio holds at 1 once the window has passed.
		m_Ratio = Mathf.InverseLerp (m_Timer, m_Timer + m_EffectiveMoveTime, Time.time);
		m_Ratio = Mathf.SmoothStep (0.0f, 1.0f, m_Ratio);
		m_Target.localPosition = Vector3.Lerp (m_StartPos, m_TargetTarget.localPosition, m_Ratio);
	}

	public void ResetStartPos()
	{
		// Stores a world position. SetTargetTargetPosition reads it back and converts it to local,
		// so this must be called first.
		m_StartPos = m_Target.position;
	}
	
	public void SetTargetTargetPosition()
	{
		m_Target.position = m_StartPos;
		m_StartPos = m_Target.localPosition;
		// With m_MoveTime 1, the previous window 0.5 and 0.2 s elapsed, 0.3 s was left, so the new
		// move takes 0.7 s. A finished move leaves 0, giving the full 1 s.
		m_EffectiveMoveTime =
			m_MoveTime -
			Mathf.Clamp (m_EffectiveMoveTime - (Time.time - m_Timer), 0, m_MoveTime);
		m_Timer = Time.time;
	}

	public void SetNewTarget(Transform target)
	{
		m_TargetContainer.position = target.position;
		m_TargetContainer.transform.parent = target;
	}

	public void ResetTarget()
	{
		m_TargetContainer.position = _originalParent.position;
		m_TargetContainer.transform.parent = _originalParent;
	}
}
