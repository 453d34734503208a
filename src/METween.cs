/*
 * Turns Time.time into a value. The first constructor lerps from a start value to an end value
 * over a duration. The second samples an animation curve across the time span of its keys,
 * optionally backwards and after a delay. Progress is clamped to 0..1, so Value holds the start
 * before the start time and the end after EndTime.
 */
using UnityEngine;

/**
 * Tween: a value going from a start to an end along time (linear), or along an animation curve
 */
public class METween
{
	private float m_startTime;
	private float m_duration;
	private float m_from;
	private float m_to;
	private AnimationCurve m_curve = null;
	private bool m_reverse = false;

	public METween(float a_duration, float a_from, float a_to)
	{
		m_startTime = Time.time;
		m_duration = a_duration;
		m_from = a_from;
		m_to = a_to;
	}

	public METween(AnimationCurve a_curve, bool a_reverse, float a_delay)
	{
		Keyframe[] keys = a_curve.keys;
		m_curve = a_curve;
		m_reverse = a_reverse;
		m_startTime = Time.time + a_delay;
		m_duration = keys[keys.Length - 1].time - keys[0].time;
		m_from = keys[0].time;
	}

	public float EndTime { get { return m_startTime + m_duration; } }

	public bool IsFinished { get { return Time.time >= EndTime; } }

	public float Value
	{
		get
		{
			// A zero duration gives t = 1, the end value at once, without dividing by zero.
			float t = m_duration > 0 ? Mathf.Clamp((Time.time - m_startTime) / m_duration, 0f, 1f) : 1f;
			if (m_curve != null)
				return m_curve.Evaluate(m_from + (m_reverse ? 1f - t : t) * m_duration);
			return Mathf.Lerp(m_from, m_to, t);
		}
	}
}
