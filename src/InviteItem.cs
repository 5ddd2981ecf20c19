using MideRel.Facebook.DataTypes.Json;
using UnityEngine;
using UnityEngine.UI;

public class InviteItem : ListItemBase, ITouchable
{
	public Text NameText;
	public exSpriteFont SpinAmount;
	public GameObject VMarker;
	public tk2dSlicedSprite Background;
	public Transform Spins;
	public Vector2 BackgroundWebDimensions = new Vector2(420f, 60.3f);
	public Vector3 SpinsWebPosition = new Vector3(138f, 0f, 0f);
	public Vector3 NameWebScale = new Vector3(0.85f, 0.85f, 0.85f);
	
	public bool IsMarked { get; private set; }
	public FacebookFriend FBUser { get; private set; }

    private bool _isTouching = false;
    private Vector3 _startTouch;
    private InviteDataObject _data;

    /// <summary>
    /// Static, so every invite item shares one height measured from the first background read.
    /// </summary>
    private static float _height = 0;
    
    /// <summary>
    /// Populate the object using the specified toPopulate.
    /// </summary>
    /// <param name='index'>
    /// Index of the current object
    /// </param>
    /// <param name='toPopulate'>
    /// An object created in LoadDataObject (the subclass)
    /// </param>
    public override void Populate (int index, object toPopulate)
    {
        if (toPopulate == null)
        {
            return;
        }

        _data = (InviteDataObject) toPopulate;
        SetItem(_data.facebookUser, _data.isMarked);
    }

    protected override void Init()
    {
        _bounds = Background.GetBounds();
    }

	/// <summary>
	/// Sets the item to a given facebook user and marked state
	/// </summary>
	/// <param name="facebookUser"></param>
	/// <param name="isMarked"></param>
	private void SetItem(FacebookFriend facebookUser, bool isMarked)
	{
		NameText.text = Localization.FixRightToLeft(facebookUser.Name);
        // Names longer than 18 characters are cut to 18 and get "..." added.
        if (NameText.text.Length > 18)
        {
            NameText.text = string.Format("{0}...", NameText.text.Substring(0, 18));
        }
		
		VMarker.SetActive(isMarked);
		
		FBUser = facebookUser;
		IsMarked = isMarked;

		// Each row shows the same spin bonus for an invite, taken from GameManager.
		SpinAmount.text = JellySingletonHolder<GameManager, GameManager>.Instance.InviteSpinBonusFormatted;
        SpinAmount.Commit();
    }
	
	private void ToggleVMark()
	{
		SetVMark(!IsMarked);
	}

	/// <summary>
	/// Sets the v mark.
	/// </summary>
	/// <param name='isMarked'>
	/// Is marked.
	/// </param>
	private void SetVMark(bool isMarked)
	{
        if (isMarked == IsMarked) { return; }
        // The popup may refuse the change, and then nothing here is updated.
        if (!JellySingletonHolder<InvitePopup, InvitePopup>.Instance.BeforeFriendMarkingChanged(isMarked))
        {
            return;
        }

        //Save the data as well, so it won't be reset during scrolling
	    _data.isMarked = isMarked;
		IsMarked = isMarked;
		VMarker.SetActive(IsMarked);
        JellySingletonHolder<InvitePopup, InvitePopup>.Instance.AfterFriendMarkingChanged(isMarked);
	}

    public override float Height
    {
        get
        {
            // Zero means not measured yet; the first positive value is kept for all items.
            if (_height <= 0)
            {
                _height = Background.GetBounds().size.y;    
            }
            return _height;
        }
    }

    public void OnTouch()
    {
        _isTouching = true;
        _startTouch = Input.mousePosition;
    }


    private void Update()
    {
        if (!_isTouching)
        {
            return;
        }

        if (Input.GetMouseButtonUp(0))
        {
            _isTouching = false;       
            return;
        }
        
        //Cancel the OnTouch if it moved
        if ((Input.mousePosition - _startTouch).magnitude > ListItemContainer2.MinPointerDeltaToScroll)
        {
            JellySingletonHolder<InvitePopup, InvitePopup>.Instance.OnTouch();
            _isTouching = false;
        }
    }

    public void OnRelease()
    {
        if (!_isTouching)
        {
            return;
        }
        
        // The mark toggles only when the row overlaps the popup's middle collider on release.
        if (GetComponent<Collider>().bounds.Intersects(JellySingletonHolder<InvitePopup, InvitePopup>.Instance.MiddleCollider.bounds))
        {
            //if the item is the same as when the user pressed on it: toggle it to vmarked           
            ToggleVMark();
        }
    }
}
