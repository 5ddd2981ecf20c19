/*
 * Maps wheel economies onto an ordered array of segment views and gives indexed access to those
 * segments, their game objects and their transforms. Each segment economy is applied to the
 * segment at its slot id. Its label is set as numeric text for cash and as word text for every
 * other type. Its icon comes from a serialized table that links types to sprites. Every id-based
 * method checks bounds first and throws the nested exception for an id outside the array or when
 * the array is missing. The game object and transform arrays are built once, in Start or on first
 * request.
 */
using System;
using MideRel.Extensions;
using UnityEngine;

public class WheelSegments : MonoBehaviour
{
	public class WheelSegmentOutOfBoundsException : Exception
	{
		public WheelSegmentOutOfBoundsException(int segmentId) : base(ComposeMessage(segmentId))
		{
		}

		private static string ComposeMessage(int segmentId)
		{
			return "Wheel segment id out of bounds: "+segmentId;
		}
	}
	
	[Serializable]
	private class WheelEconomyIconLink
	{
		public WheelEconomyType EconomyType;
		public Sprite           Icon;
	}

	[SerializeField] private WheelEconomyIconLink[] _wheelEconomyIconLinks;
	[SerializeField] private WheelSegment[]      _wheelSegments;
	
	private GameObject[] _wheelSegmentGameObjects;
	private Transform[] _wheelSegmentTransforms;
	
	public int SegmentCount
	{
		get { return _wheelSegments.Length; }
	}
	
	protected void Start()
	{
		// Either cache may already exist if a getter ran before Start; the builders then return
		// early.
		CacheSegmentGameObjectsIfNeeded();
		CacheSegmentTransformsIfNeeded();
	}
	
	public void ChangeSkin(Texture2D wheelTexture)
	{
		foreach (var wheelSegment in _wheelSegments)
		{
			wheelSegment.SetSkin(wheelTexture);
		}
	}

    public void ChangeSkin(Material wheelMaterial)
    {
        foreach (var wheelSegment in _wheelSegments)
        {
            wheelSegment.SetSkin(wheelMaterial);
        }
    }

    public void ChangeSkin(int segmentId, Texture2D wheelTexture)
	{
		if (!HasWheelSegment(segmentId))
		{
			throw new WheelSegmentOutOfBoundsException(segmentId);
		}
		
		GetSegment(segmentId).SetSkin(wheelTexture);
	}
	
	/// <summary>
	/// The first link for a type wins, and a type with no link yields a null sprite.
	/// </summary>
	private Sprite GetIconForEconomyType(WheelEconomyType economyType)
	{
		foreach (var iconLink in _wheelEconomyIconLinks)
		{
			if (iconLink.EconomyType == economyType)
			{
				return iconLink.Icon;
			}
		}
		
		return null;
	}
	
	private void ApplyEconomyToSegment(WheelSegmentEconomy segmentEconomy)
	{
		// Segment economies choose their view by slot id, so an economy with more slots than the
		// wheel has segments throws here.
		if (!HasWheelSegment(segmentEconomy.SlotId))
		{
			throw new WheelSegmentOutOfBoundsException(segmentEconomy.SlotId);
		}
		
		var labelText = segmentEconomy.LabelText;
		var iconSprite = GetIconForEconomyType(segmentEconomy.EconomyType);
		var wheelSegment = _wheelSegments[segmentEconomy.SlotId];
	    // Cash labels are numbers and get the larger numeric font-size cap; every other type gets
	    // the alphabetic cap.
	    bool isNumber = segmentEconomy.EconomyType == WheelEconomyType.Cash;
	    if (isNumber)
        {
            wheelSegment.SetNumericText(labelText);
        }
	    else
	    {
	        wheelSegment.SetAlphabeticText(labelText);
        }

		// A type with no icon link sets the sprite to null, which clears the icon.
		wheelSegment.SetIcon(iconSprite);
	}

	public WheelSegment GetSegment(int segmentId)
	{
		if (!HasWheelSegment(segmentId))
		{
			throw new WheelSegmentOutOfBoundsException(segmentId);
		}
		
		return _wheelSegments[segmentId];
	}
	
	public GameObject GetSegmentGameObject(int segmentId)
	{
		if (!HasWheelSegment(segmentId))
		{
			throw new WheelSegmentOutOfBoundsException(segmentId);
		}
		
		CacheSegmentGameObjectsIfNeeded();
		
		return _wheelSegmentGameObjects[segmentId];
	}
	
	public Transform GetSegmentTransform(int segmentId)
	{
		if (!HasWheelSegment(segmentId))
		{
			throw new WheelSegmentOutOfBoundsException(segmentId);
		}

		CacheSegmentTransformsIfNeeded();

		return _wheelSegmentTransforms[segmentId];
	}

	private void CacheSegmentGameObjectsIfNeeded()
	{
		// A non-null array means the cache is already built; it is never rebuilt afterwards.
		if (_wheelSegmentGameObjects != null)
		{
			return;
		}
		
		_wheelSegmentGameObjects = new GameObject[_wheelSegments.Length];
		
		for (int i = 0; i < _wheelSegments.Length; ++i)
		{
			_wheelSegmentGameObjects[i] = _wheelSegments[i].gameObject;
		}
	}

	private void CacheSegmentTransformsIfNeeded()
	{
		if (_wheelSegmentTransforms != null)
		{
			return;
		}

		_wheelSegmentTransforms = new Transform[_wheelSegments.Length];

		for (int i = 0; i < _wheelSegments.Length; ++i)
		{
			_wheelSegmentTransforms[i] = _wheelSegments[i].transform;
		}
	}

	private bool HasWheelSegment(int id)
	{
		// A null segment array makes every id invalid rather than throwing on access.
		return (_wheelSegments != null) && (id >= 0) && (id < _wheelSegments.Length);
	}
	
	public void ApplyEconomy(WheelEconomy economy)
	{
		// An economy with fewer slots than segments leaves the remaining segments unchanged.
		foreach (var segment in economy.WheelSegmentEconomies)
		{
			ApplyEconomyToSegment(segment);
		}
	}
	
	public void ApplyEconomy(int segmentId, WheelEconomy economy)
	{
		// The id indexes the economy's array directly, so an id outside that array fails with the
		// array's own index exception, not the segment exception.
		ApplyEconomyToSegment(economy.WheelSegmentEconomies[segmentId]);
	}

	public Material GetFirstSegmentMaterial()
	{
		if (_wheelSegments.IsNullOrEmpty())
		{
			return null;
		}

		var segment = _wheelSegments[0];
		// Renderer.material returns this renderer's own material instance and creates one on first
		// access.
		return segment.SegmentMeshRenderer.material;
	}
}
