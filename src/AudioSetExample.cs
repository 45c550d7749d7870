/*
 * Plays the "TouchBegan" and "TouchEnded" entries of the AudioSet on this object. It is registered
 * with TouchDispatcher only while enabled, and only if the dispatcher exists at that moment.
 */
using PelneTra;

using UnityEngine;

using Touch = PelneTra.Touch;

public class AudioSetExample : MonoBehaviour, ISingleTouchObserver
{
	
    private JalteTra.AudioSet m_AudioSet;
	public JalteTra.AudioSet AudioSet { get { m_AudioSet = m_AudioSet ?? GetComponent<JalteTra.AudioSet>(); return m_AudioSet;} }
	void OnDisable()
	{
		if (TouchDispatcher.Instance)
        {
            TouchDispatcher.Instance.Remove(this);
        }
	}
	
	void OnEnable()
	{
		if(TouchDispatcher.Instance)
		{
			TouchDispatcher.Instance.Add(this, 0, true);
		}
	}
	
    public bool OnTouchBegan(Touch touch)
    {
		AudioSet.Play("TouchBegan");
		
		return true;
    }
	
	public void OnTouchMoved(Touch touch)
	{
	}
	
	public void OnTouchEnded(Touch touch)
	{
		AudioSet.Play("TouchEnded");
    }

    public void OnTouchCancelled(Touch touch)
    {
    }
}
