/*
 * Displays one player's portrait, flag, name, rank ribbon and crown, with optional rotate and
 * scale intro animations. Initialize caches the transform, mesh filters and tween settings once,
 * after GameManager reports it is initialised, and OnEnable then sets the start pose. SetProfile,
 * called by Show, stores the SimplePlayer and subscribes to profile changes only for the local
 * player. It then picks a Facebook picture or a pirate avatar face. Hide shrinks and deactivates
 * the object and restores its starting position.
 */
using System.Collections;
using I2.Loc;
using MideRel;
using MideRel.Textures;
using MideRel.Textures.Composites;
using PirateKings.Assets.Scripts.Managers;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Localization = I2.Loc.LocalizationManager;
using MideRel.Extensions;


public class PlayerAvatar : MonoBehaviour
{
	public bool Rotates;
	public bool Scales;

	public UnityEngine.Renderer FlagTexture;
	public UnityEngine.Renderer ProfilePicture;
	public Renderer Frame;
	public TMPro.TextMeshPro RankText;
	public tk2dSprite Crown;
	public GameObject Ribbon;
	public exSpriteFont Name;

	private ValueToTween _valueToTween;
	private ScaleTween		_scaleTween;
	private Vector3			_targetScale;

	private MeshFilter _avatarMeshFilter;
	private MeshFilter _flagMeshFilter;

	/// <summary>
	/// Covers the whole texture; used when a portrait or flag shows a single-image material rather
	/// than an atlas cell.
	/// </summary>
	private readonly Rect _fullUV = new Rect(0f, 0f, 1f, 1f);

	/// <summary>
	/// Argument table for iTween.RotateTo, filled once in Initialize; its target is the pose at
	/// initialisation, so Show rotates back from the offset OnEnable applies.
	/// </summary>
	private	readonly Hashtable	_rotateHashTable = new Hashtable();

	private Vector3 _initialPosition;
	private Transform _transform;

	private bool _isInitialized;

	private SimplePlayer _currentPlayer;

	private void Awake()
	{
		// Until GameManager is ready this is skipped, and a later Initialize call from OnEnable,
		// SetProfile, CopyProfile or Show picks it up.
		if (JellySingletonHolder<GameManager, GameManager>.Instance.IsInit == false)
			return;

		Initialize();
	}

	void Initialize()
	{
		// The guard keeps _rotateHashTable from being refilled, since Hashtable.Add throws on
		// duplicate keys, and keeps the start position and scale from being recaptured after they
		// change.
		if (_isInitialized)
			return;

		_transform = this.transform;
		_initialPosition = _transform.position;

		if (ProfilePicture != null)
		{
			_avatarMeshFilter = ProfilePicture.GetComponent<MeshFilter>();
		}

		if (FlagTexture != null)
		{
			_flagMeshFilter = FlagTexture.GetComponent<MeshFilter>();
		}

		if (Rotates == true)
		{
			_rotateHashTable.Add("rotation", _transform.localEulerAngles);
			_rotateHashTable.Add("time", 0.5f);
			_rotateHashTable.Add("islocal", true);
			_rotateHashTable.Add("easetype", iTween.EaseType.easeOutQuad);
		}

		if (Scales == true)
		{
			_scaleTween = this.GetComponent<ScaleTween>();
			// The scale at initialisation is the target Show grows back to from the zero scale set
			// in OnEnable.
			_targetScale = _transform.localScale;
		}


		_isInitialized = true;
	}

	private void OnChangedProfileSettings(byte avatar, byte flag)
	{
		if (ProfilePicture != null)
		{
			SetAvatar(avatar, GameManager.Instance.PlayerMetadata.FBID);
		}

		if (FlagTexture != null)
		{
			SetFlag(flag);
		}
	}

	void OnEnable()
	{
		if (JellySingletonHolder<GameManager, GameManager>.Instance.IsInit == false)
			return;

		// Start pose for the intro animation: Initialize runs here first, so _transform is set
		// even when Awake skipped it.
		Initialize();

		if (Rotates == true)
		{
			var localAngles = _transform.localEulerAngles;
			// Example: a start angle of 0 becomes -90, and RotateTo in Show turns it back to the
			// angle stored in _rotateHashTable.
			localAngles.z = localAngles.z - 90;
			_transform.localEulerAngles = localAngles;
		}

		if (Scales == true)
		{
			_transform.localScale = Vector3.zero;
		}
	}

	private IEnumerator SetFacebookPicture(string fbId)
	{
		if (ProfilePicture == null)
			yield break;

		PirateKingsFacebook pirateKingsFacebook = JellyServiceLocator.PirateKingsFacebook;
		// A playing friend's id uses that friend's atlas cell; otherwise the full-texture UV and
		// non-friend material are set first, and the downloaded picture replaces mainTexture when
		// it arrives.
		if (pirateKingsFacebook.IsLoggedIn && pirateKingsFacebook.PlayingFriends != null && pirateKingsFacebook.HasPlayingFriendWithId(fbId))
		{
            AtlasPair friendsAtlas = pirateKingsFacebook.FriendsAtlas;
			if (friendsAtlas != null)
			{
				friendsAtlas.SetMeshSpriteByKey(ProfilePicture.GetComponent<MeshRenderer>(), fbId);
			}
		}
		else
		{
			JellySingletonHolder<AtlasManager, AtlasManager>.Instance.SetUV(ProfilePicture.gameObject, _fullUV, _avatarMeshFilter.mesh);
			
			ProfilePicture.material = AvatarMaterials.NonFriendFacebookMaterial;
			pirateKingsFacebook.LoadProfilePictureForScopedId(fbId,
				delegate(TextureLoadData textureData)
				{
					// A failed load leaves the non-friend material's existing texture in place.
					if (textureData.DidLoad)
						ProfilePicture.material.mainTexture = textureData.Texture;	
				});
		}
	}

	void SetAvatarNew(long fbid, bool isMainPlayer)
	{	
		var facebook = JellyServiceLocator.PirateKingsFacebook;
		var fbidStr = fbid.ToString();

		// For the local player the login state decides; for anyone else any non-zero id counts.
		// Example: another player with fbid 0 gets the pirate avatar face.
		bool isFacebookLoggedIn = isMainPlayer
			? facebook.IsLoggedIn
			: (fbid != 0);

		if (isFacebookLoggedIn)
		{
			// The coroutine runs on GameManager, so it keeps going even if Hide deactivates this
			// object before the picture loads.
			GameManager.Instance.StartCoroutineHelper(SetFacebookPicture(fbidStr));
		}
		else
		{
			SetNewPirateAvatarPic();
		}
	}

	void SetNewPirateAvatarPic()
	{
		// With no player set, an empty avatar code is passed to the helper.
		var avatarCode = _currentPlayer == null? string.Empty: _currentPlayer.PirateAvatar;
		JellyServiceLocator.IconAndFlagDisplayHelper.SetMyPirateAvatarFaceForAvatarObject(ProfilePicture, _avatarMeshFilter, ProfilePicture.gameObject, avatarCode);
	}

	public void SetAvatar(byte avatar, long fbid)
	{
		PirateKingsFacebook fb = JellyServiceLocator.PirateKingsFacebook;
		var localFbid = fb.ScopedUserId;
		var friendFbid = fbid.ToString();
		
		bool selectedAvatar = (avatar != 0);
		bool hasFacebookId = (fbid != 0);
		// The local player's own id never counts as a playing friend, so their picture depends on
		// selectedAvatar and hasFacebookId.
		bool isPlayingFriend = (friendFbid != localFbid && fb.HasPlayingFriendWithId(friendFbid));
		
		// If the main player is logged in, or it's a friend, show fb image.
		if ((selectedAvatar == false && hasFacebookId == true) || isPlayingFriend)
		{
			GameManager.Instance.StartCoroutineHelper(SetFacebookPicture(friendFbid));
		}
		else
		{
			ProfilePicture.material = AvatarMaterials.RegularMaterial;

			// Avatar values are 1-based here: avatar 3 selects atlas rect 2.
			byte avatarIndex = (byte)(avatar - 1);
			Rect uv = JellySingletonHolder<AtlasManager, AtlasManager>.Instance.GetAvatarRect(avatarIndex);
			JellySingletonHolder<AtlasManager, AtlasManager>.Instance.SetUV(ProfilePicture.gameObject, uv, _avatarMeshFilter.mesh);
		}
	}

	public void SetAdminAvatar()
	{
		if (ProfilePicture == null)
			return;

		ProfilePicture.material = AvatarMaterials.AdminMaterial;
		JellySingletonHolder<AtlasManager, AtlasManager>.Instance.SetUV(ProfilePicture.gameObject, _fullUV, _avatarMeshFilter.mesh);
	}

	public void SetAdminFlag()
	{
		FlagTexture.material = AvatarMaterials.AdminFlagMaterial;
		JellySingletonHolder<AtlasManager, AtlasManager>.Instance.SetUV(FlagTexture.gameObject, _fullUV, _flagMeshFilter.mesh);
	}

	public void SetFlag(byte flag)
	{
		// The flag image is chosen by the helper from the current player's avatar code.
		var avatarCode = _currentPlayer == null? string.Empty: _currentPlayer.PirateAvatar;
		
		JellyServiceLocator.IconAndFlagDisplayHelper.SetMyPirateAvatarFlagForAvatarObject(FlagTexture, _flagMeshFilter, FlagTexture.gameObject, avatarCode);
	}

	private void ManageRibbon(bool isEnabled)
	{
		if(Ribbon != null)
		{
			Ribbon.SetActive(isEnabled);
			if(isEnabled && RankText)
			{
				// N0 adds group separators and no decimals, e.g. 12345 becomes 12,345 in an
				// English culture.
				RankText.text = _currentPlayer.RankPoints.ToString("N0");
			}
		}
	}

	private bool IsRibbonEnabled
	{
		get
		{
			// activeSelf reads only the ribbon's own flag, so CopyProfile copies it even when a
			// parent is inactive.
			return (Ribbon != null && Ribbon.activeSelf == true);
		}
	}

	private bool IsShowingName
	{
		get
		{
			return (Name != null && Name.gameObject.activeSelf == true);
		}
	}

	private void ManageNameDisplay(bool showName)
	{
		if(Name != null)
		{
			if(showName)
			{
				Name.gameObject.SetActive(true);
				Name.text = _currentPlayer.Name;
				Name.Commit();
			}
			else
			{
				Name.gameObject.SetActive(false);
			}
		}
	}

	private void ManageFlag(bool isMainPlayer)
	{
		if (FlagTexture != null)
		{
			byte flag;
			if (isMainPlayer)
			{
				// The local player's flag comes from GUIManager's saved selection, other players'
				// from their SimplePlayer data.
				flag = GUIManager.Instance.SavedFlagIndex;
			}
			else
			{
				flag = _currentPlayer.Flag;
			}

			SetFlag(flag);
		}
	}

	private void ManageCrown(bool displayCrown)
	{
		if(Crown != null)
		{
			Crown.gameObject.SetActive(displayCrown);
		}
	}

	private bool IsCrownDisplayed
	{
		get
		{
			return (Crown != null && Crown.gameObject.activeSelf);
		}
	}

	public void CopyProfile(PlayerAvatar other)
	{
		Initialize();
			
		// The player reference is shared with the other avatar, not copied.
		_currentPlayer = other._currentPlayer;

		// The local player is detected by matching names with the local PlayerMetadata.
		var isMainPlayer = (_currentPlayer.Name == GameManager.Instance.PlayerMetadata.Name);

		ProfilePicture.material = other.ProfilePicture.material;
		// Copying material and mesh UVs reproduces the other portrait directly instead of
		// reloading it from Facebook or the atlas.
		_avatarMeshFilter.mesh.uv = other._avatarMeshFilter.mesh.uv;

		ManageRibbon(other.IsRibbonEnabled);
		ManageNameDisplay(other.IsShowingName);
		ManageCrown(other.IsCrownDisplayed);
		ManageFlag(isMainPlayer);
	}

	public void SetProfile(SimplePlayer player, bool displayCrown, bool ribbonEnabled = true, bool showName = true)
	{
		Initialize();
		
		if (player == null)
		{
			Debug.LogError("Failed to set avatar profile; player is null.");
			return;
		}
		
		_currentPlayer = player;
	    var isMainPlayer = (_currentPlayer.Name == GameManager.Instance.PlayerMetadata.Name);
	    if (isMainPlayer)
	    {
            // Removing before adding keeps at most one subscription across repeated SetProfile
            // calls; for other players the handler is removed so local profile changes stop
            // redrawing this avatar.
            GUIManager.Instance.OnChangedProfileSettings -= OnChangedProfileSettings;
	        GUIManager.Instance.OnChangedProfileSettings += OnChangedProfileSettings;
	    }
	    else
	    {
	        GUIManager.Instance.OnChangedProfileSettings -= OnChangedProfileSettings;
	    }

		ManageRibbon(ribbonEnabled);
		ManageCrown(displayCrown);
		ManageAvatar(isMainPlayer);
		ManageNameDisplay(showName);
		
		ManageFlag(isMainPlayer);
	}

	void ManageAvatar(bool isMainPlayer)
	{
		JBTextureAtlasMonoHelper helper = ProfilePicture.GetComponent<JBTextureAtlasMonoHelper>();
		if (helper != null)
		{
			helper.ResetUV();
		}

		SetAvatarNew(_currentPlayer.FBID, isMainPlayer);
	}

	public void Show(SimplePlayer player, bool showCrown, bool ribbonEnabled, bool showName)
	{
		if(gameObject.activeSelf == false)
		{
			gameObject.SetActive(true);
		}

		SetProfile(player, showCrown, ribbonEnabled, showName);

		if(Rotates == true)
		{
			iTween.RotateTo(gameObject, _rotateHashTable);
		}

		if (Scales == true)
		{
			// Without a ScaleTween the avatar jumps straight to full scale.
			if (_scaleTween == null)
			{
				_transform.localScale = _targetScale;
			}
			else
			{
				// Clearing the callback stops one left by an earlier Hide from deactivating the
				// object when this grow finishes.
				_scaleTween.OnTweenComplete = null;
				_scaleTween.Play(_targetScale, 0.5f, Easing.EaseType.BackEaseOut);
			}
		}
	}

	public void Show(SimplePlayer player, bool showCrown, bool ribbonEnabled, bool showName, Vector3 position)
	{
		if(gameObject.activeSelf == false)
		{
			gameObject.SetActive(true);
		}

		// Runs first so _transform is set; on a first call it also records the pre-move position
		// as _initialPosition.
		Initialize();
		_transform.position = position;
		
		Show(player, showCrown, ribbonEnabled, showName);

	}

	public void Hide()
	{
		// An inactive avatar is already hidden, so no tween or position reset runs.
		if(gameObject.activeSelf == false)
			return;
		
		if(Scales == true)
		{
			if (this._scaleTween == null)
			{
				// With no ScaleTween the shrink is instant and completion runs at once.
				transform.localScale = Vector3.zero;
				OnScaleTweenComplete();
				return;
			}
			
			this._scaleTween.OnTweenComplete = OnScaleTweenComplete;
			this._scaleTween.Play(Vector3.zero, 0.10f, Easing.EaseType.BackEaseOut);
		}
		else
		{
			OnScaleTweenComplete();
		}
	}

	void OnScaleTweenComplete()
	{
		// Runs when the 0.1 second shrink ends, or at once; returning to _initialPosition undoes a
		// position passed to Show.
		gameObject.SetActive(false);
		_transform.position = _initialPosition;
	}

	/// <summary>
	/// Looked up through the service locator on every access.
	/// </summary>
	private IAvatarMaterialContainer AvatarMaterials { get { return JellyServiceLocator.AvatarMaterials; } }
}
