/*
 * Screen-space health bar that tracks a world-space owner and, when maxLifeTime is positive,
 * appears on hits and then fades out. Initialize moves the bar and its name text onto canvases
 * returned by ObjectFinder and parks them off screen. It then either hides a timed bar or starts
 * FollowOwner for a permanent one. SetValue reactivates a hidden bar and starts Show, which holds
 * the bar visible, fades it over the last third of maxLifeTime and then calls DisableHealthSlider.
 * While showCorRunning is set, FollowOwner projects the owner to screen space each frame, and it
 * parks the bar whenever the owner is behind the camera or outside a margin around the screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class HealthSliderHover : HealthSlider
{
	// PARAMS
	public float baseHealthBarOffset = 1f;
	/// <summary>
	/// FindComponents scales these by one twelfth of the screen height, so on a 1080 px screen 1
	/// gives 90 px and 1.05 gives 94.5 px.
	/// </summary>
	public float baseNameOffset = 1.05f;
	public float thirdPersonOffset = 1f;
	/// <summary>
	/// Zero or less makes the bar permanent: it is never faded and never disabled by Show.
	/// </summary>
	public float maxLifeTime = 2f;
	public Color allyColor = new Color(0, 1, 0, 0.5f);
	public Color enemyColor = new Color(1, 0, 0, 0.5f);
	/// <summary>
	/// Show starts from this alpha; SetInvisible switches it between 0 and 1.
	/// </summary>
	private float maxAlpha = 1;

	public Text nameText;
	public Image sliderImage;
	public Image targetFrameImage;
	public Image rankImage;

	private Transform ownerTransform;
	private Transform myTransform;
	private Transform textTransform;
	private Transform cameraTransform;
	private CanvasGroup canvasGroup;

	private Vector3 thirdPersonOffsetV3;
	private Vector3 healthBarOffset;
	private Vector3 nameOffset;
	private Vector3 thirdPersonNameOffset;
	private float screenLeftBorder;
	private float screenRightBorder;
	private float screenTopBorder;
	private float screenBottomBorder;

	private float lifeTime;
	private float fadeTime;
	private float stayTime;

	Vector3 worldPos;
	Vector3 screenPos;
	Vector3 directionToTarget;

	Coroutine followOwnerCor;
	Coroutine showCor;

	bool initialized;

	bool showCorRunning;
	bool followCorRunning;
	/// <summary>
	/// Lets FollowOwner call ParkSlider once when the owner leaves view instead of every frame.
	/// </summary>
	bool sliderParked;

	bool thirdPersonMode;
	Camera mainCamera;

	float coeff;

	public override void Initialize(Transform _owner, string _ownerName, bool _isAlly, float _healthBarOffset, int _ownerRank)
	{
		ownerTransform = _owner;

		Transform healthBarCanvasTransform = ObjectFinder.GetHealthBarCanvasTransform();
		Transform textCanvasTransform = ObjectFinder.GetTextCanvasTransform();

		mainCamera = ObjectFinder.GetCamera();
		cameraTransform = mainCamera.transform;

		if (healthBarCanvasTransform == null)
		{
			Destroy(gameObject);
		}
		myTransform.SetParent(healthBarCanvasTransform);
		myTransform.localScale = new Vector3(1, 1, 1);

		// Keeps the bar off screen until FollowOwner first places it.
		ParkSlider();

		if (nameText != null)
		{
			textTransform = nameText.transform;
			// The name lives on a separate canvas, so DisableHealthSlider and DestroyHealthSlider
			// have to handle it on its own.
			textTransform.SetParent(textCanvasTransform);
			nameText.text = _ownerName;
		}

		sliderImage.color = _isAlly ? allyColor : enemyColor;

		if (maxLifeTime > 0)
		{
			DisableHealthSlider();
		}
		else
		{
			showCorRunning = true;
			StartCoroutine(FollowOwner());
		}

		SetThirdPersonMode(SettingsManager.enableThirdPersonMode);

		thirdPersonOffsetV3 = new Vector3(0, thirdPersonOffset + _healthBarOffset, 0);

		if(rankImage != null)
		{
			rankImage.sprite = ExperienceVisualizer.GetLevelSprite(_ownerRank);
		}

		// OnEnable only starts FollowOwner once this is set, so a timed bar gets its follow
		// coroutine when SetValue first reactivates it.
		initialized = true;
	}

	private void SetThirdPersonMode(bool _thirdPersonMode)
	{
		thirdPersonMode = _thirdPersonMode;
	}

	void ParkSlider()
	{
		// Offsets are added so the bar and the name stay apart, just as they do when placed
		// normally.
		myTransform.position = (new Vector3(-5000, -5000, 0)) + healthBarOffset;
		if(textTransform != null)
		{
			textTransform.position = (new Vector3(-5000, -5000, 0)) + nameOffset;
		}
		sliderParked = true;
	}

	public override void UpdateProps(bool _isAlly, int _rank)
	{
		sliderImage.color = _isAlly ? allyColor : enemyColor;
		if(targetFrameImage != null)
		{
			targetFrameImage.color = _isAlly ? allyColor : enemyColor;
		}

		if(rankImage != null)
		{
			rankImage.sprite = ExperienceVisualizer.GetLevelSprite(_rank);
		}
	}

	void OnEnable()
	{
		if(!followCorRunning && initialized)
		{
			followOwnerCor = StartCoroutine(FollowOwner());
		}

		SettingsManager.OnThirdPersonModeChange += SetThirdPersonMode;
	}

	void OnDisable()
	{
		StopAllCoroutines();

		SettingsManager.OnThirdPersonModeChange -= SetThirdPersonMode;

	}

	public override void SetValue(bool show, float health, float maxHealth)
	{
		base.SetValue(show, health, maxHealth);

		if(show && maxLifeTime > 0)
		{
			// Activating the object runs OnEnable, which restarts FollowOwner before Show begins.
			if(!myTransform.gameObject.activeSelf)
			{
				myTransform.gameObject.SetActive(true);
				if(nameText != null)
				{
					textTransform.gameObject.SetActive(true);
				}
			}

			if(!showCorRunning)
			{
				showCor = StartCoroutine(Show());
			}
			else
			{
				// A hit during a running Show restarts its timer at the bar's visible alpha instead
				// of starting a second coroutine.
				canvasGroup.alpha = maxAlpha;
				lifeTime = 0;
				return;
			}
		}
	}

	public override void SetInvisible(bool invisible)
	{
		if(invisible)
		{
			maxAlpha = 0;
			// Only a permanent bar changes alpha at once; a timed bar takes up maxAlpha the next
			// time Show runs.
			if(maxLifeTime == 0)
			{
				canvasGroup.alpha = 0;
			}
		}
		else
		{
			maxAlpha = 1;
			if(maxLifeTime == 0)
			{
				canvasGroup.alpha = 1;
			}
		}

		if(nameText != null)
		{
			nameText.enabled = !invisible;
		}
	}

	IEnumerator Show()
	{
		showCorRunning = true;

		lifeTime = 0;

		// For example, maxLifeTime 3 gives fadeTime 1 and stayTime 2; at lifeTime 2.5 with
		// maxAlpha 1 the alpha is 1 - 0.5 / 1 = 0.5.
		fadeTime = maxLifeTime /3;
		stayTime = maxLifeTime - fadeTime;

		canvasGroup.alpha = maxAlpha;

		// For some reason this coroutine is sometimes missing a frame while running, so we need
		// these 2 yields to avoid disabling the health slider right after showing
		yield return null;
		yield return null;

		while(lifeTime < maxLifeTime)
		{
			lifeTime += Time.deltaTime;

			if(lifeTime > maxLifeTime - fadeTime)
			{
				canvasGroup.alpha = maxAlpha - (lifeTime  - stayTime) / fadeTime;
			}
			yield return null;
		}

		showCorRunning = false;
		DisableHealthSlider();
	}

	IEnumerator FollowOwner()
	{
		followCorRunning = true;

		while(true)
		{
			// to save perfomance
			if(showCorRunning)
			{
				// In third-person mode the offset is applied in world units before projection;
				// otherwise screen-pixel offsets are added after it.
				worldPos = thirdPersonMode ? ownerTransform.position + thirdPersonOffsetV3 : ownerTransform.position;
				screenPos = mainCamera.WorldToScreenPoint(worldPos);

				directionToTarget = worldPos - cameraTransform.position;

				// A point behind the camera still projects to screen coordinates, so the dot
				// product excludes it. The borders leave a margin: on a 1920 px wide screen x must
				// lie between about -231 and 2304.
				if(Vector3.Dot(cameraTransform.forward, directionToTarget) > 0 && screenPos.x < screenRightBorder && screenPos.x > screenLeftBorder && screenPos.y < screenBottomBorder && screenPos.y > screenTopBorder)
				{
					sliderParked = false;

					if(thirdPersonMode)
					{
						// The world offset has already lifted this point, so the name only adds
						// its small extra offset.
						myTransform.position = screenPos;
						if(textTransform != null)
						{
							textTransform.position = screenPos + thirdPersonNameOffset;
						}
					}
					else
					{
						myTransform.position = screenPos + healthBarOffset;
						if(textTransform != null)
						{
							textTransform.position = screenPos + nameOffset;
						}
					}
				}
				else if(!sliderParked)
				{
					ParkSlider();
				}
			}

			yield return null;
		}
	}

	public override void DisableHealthSlider()
	{
		base.DisableHealthSlider();
		if(followOwnerCor != null)
		{
			StopCoroutine(followOwnerCor);
		}
		if(showCor != null)
		{
			StopCoroutine(showCor);
		}

		StopAllCoroutines();
		// Cleared so that OnEnable starts a fresh FollowOwner when SetValue reactivates the bar.
		followCorRunning = false;

		myTransform.gameObject.SetActive(false);
		if(nameText != null)
		{
			textTransform.gameObject.SetActive(false);
		}

		ParkSlider();
	}

	public override void DestroyHealthSlider()
	{
		base.DestroyHealthSlider();
		StopAllCoroutines();
		if(textTransform != null)
		{
			// Parenting the name under this object lets the Destroy below remove it as well.
			textTransform.SetParent(myTransform);
		}

		Destroy(gameObject);
	}

	protected override void FindComponents()
	{
		base.FindComponents();

		myTransform = transform;

		canvasGroup = GetComponent<CanvasGroup>();

		// These offsets and borders are computed once, from the screen size at Awake.
		float screenHeight = Screen.height;
		healthBarOffset = new Vector3(0, (screenHeight) / 12 * baseHealthBarOffset, 0);
		nameOffset = new Vector3(0, (screenHeight) / 12 * baseNameOffset, 0);
		// Only the name's extra height above the bar: with baseNameOffset 1.05 it is 0.05 of a
		// twelfth of the screen height.
		thirdPersonNameOffset = new Vector3(0, (screenHeight) / 12 * (baseNameOffset - 1), 0);

		screenLeftBorder = -Screen.width/8.3f;
		screenRightBorder = Screen.width*1.2f;
		screenTopBorder = -Screen.height/8.3f;
		screenBottomBorder = Screen.height*1.2f;
	}
}
