/*
 * Base health bar that finds its child Slider on Awake, fixes its maximum at 1 and shows health as
 * a fraction of maxHealth in SetValue; its other virtual hooks are empty here for subclasses to
 * override.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthSlider : MonoBehaviour
{
	protected Slider slider;

	// Use this for initialization
	void Awake()
	{
		FindComponents();
	}

	public virtual void Initialize(Transform _owner, string _ownerName, bool _isAlly, float _healthBarOffset, int _ownerRank)
	{

	}

	public virtual void UpdateProps(bool _isAlly, int _rank)
	{

	}

	public virtual void SetInvisible(bool invisible)
	{

	}

	protected virtual void FindComponents()
	{
		slider = GetComponentInChildren<Slider>();
		slider.maxValue = 1;
	}

	public virtual void SetValue(bool show, float health, float maxHealth)
	{
		// For example, health 30 with maxHealth 120 sets the slider to 0.25.
		slider.value = health / maxHealth;
	}

	public virtual void DisableHealthSlider()
	{

	}

	public virtual void DestroyHealthSlider()
	{

	}
}
