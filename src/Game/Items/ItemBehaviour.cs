using System.Collections;
using PashaBibko.Pacore.Attributes;
using UnityEngine;
using Fruitomation.Global;
using Object = UnityEngine.Object;

namespace Fruitomation.Game.Items
{
	/// <summary>
	/// Contains logic for how items should be handled
	/// </summary>
	public abstract class CustomItemBehaviour
	{
		/// <summary>
		/// Assigned by ItemBehaviour before OnCreation is called.
		/// </summary>
		public ItemBehaviour AttachedItemBehaviour;

		/// <summary>
		/// Called when the instance is first initialized
		/// </summary>
		public abstract void OnCreation();
	}
	
	/// <summary>
	/// Mono behaviour attached to all spawned items
	/// </summary>
	public sealed class ItemBehaviour : MonoBehaviour
	{
		private CustomItemBehaviour CustomBehaviour;
		private GameObject CurrentChild;
		
		public RectTransform RectTransform { get; private set; }
		public Rigidbody2D Body2D { get; private set; }
		
		private Canvas AttachedCanvas { get; set; }
		private bool EnteredCanvas { get; set; }
		private bool DestructionTriggered { get; set; }
		
		[SerializeField, InspectorReadOnly("Item Type")] private ItemType InternalItemType;

		[SerializeField, InspectorReadOnly] private double InternalItemValue;
		
		/// <summary>
		/// Property to aid updating other elements when changing to a different item
		/// </summary>
		public ItemType CurrentType
		{
			get => InternalItemType;
			
			set
			{
				// Assigning the same type does nothing, so the value does not compound.
				if (InternalItemType != value)
				{
					InternalItemType = value;
					
					OnUpdateItemType();
				}
			}
		}

		/// <summary>
		/// Function to scatter the fruit into the `ghost realm`
		/// </summary>
		private IEnumerator SendToGhostRealmInternal()
		{
			// Turns off the sprite of the object
			CurrentChild.SetActive(false);

			// Puts it into Limbo
			Body2D.Sleep();
			
			// Waits
			yield return new WaitForSeconds(0.5f);
			
			// Turns it on again
			CurrentChild.SetActive(true);
			// Waits 0.5 scaled seconds hidden and asleep, then pushes down with an impulse of 5.
			Body2D.WakeUp();
			
			// Puts it outside the bounds
			Body2D.AddForce((Vector3.down * 5), ForceMode2D.Impulse);
		}
		
		/// <summary>
		/// Send the object outside of the play area
		///<br />
		/// <br />
		/// For example: used for the apple spring and apple mixer 
		/// </summary>
		public void SendToTheGhostRealm()
		{
			StartCoroutine(SendToGhostRealmInternal());
		}

		/// <summary>
		/// Puts the item into `Limbo`
		/// </summary>
		public void SendToLimbo()
		{
			Body2D.Sleep();
		}

		/// <summary>
		/// Wakes the item up from it's `Limbo state`
		/// </summary>
		public void HealLimboState()
		{
			Body2D.WakeUp();
		}

		/// <summary>
		/// Called when the object is initially spawned
		/// </summary>
		/// <param name="canvas">Canvas reference to get the sizing data from</param>
		/// <param name="startType">Default value of the type of item</param>
		public void InitBehaviour(Canvas canvas, ItemType startType)
		{
			RectTransform = transform.GetComponent<RectTransform>();
			// Fetched here, not in Awake, so items must go through InitBehaviour.
			// SpawnItemInternal calls it in the same frame as Instantiate.
			Body2D = transform.GetComponent<Rigidbody2D>();
			
			AttachedCanvas = canvas;
			// Triggers OnUpdateItemType only if startType differs from the prefab's stored type.
			// Otherwise no child or behaviour is made.
			CurrentType = startType;

			EnteredCanvas = false;

			// For a fresh type, OnUpdateItemType has already called OnCreation, so this is a
			// second call.
			CustomBehaviour?.OnCreation();
		}

		/// <summary>
		/// Gets called when item has changed type
		/// </summary>
		private void OnUpdateItemType()
		{
			if (CurrentChild != null)
			{
				// Cleared first so the old behaviour is not kept when the new type has none.
				CustomBehaviour = null;
				// Destroy is deferred to the end of the frame, so old and new children coexist
				// briefly.
				Destroy(CurrentChild);
			}
			
			// Get returns null for None, so changing to None fails on info.Prefab.
			ItemInfo info = ItemInfoRegistry.Get(CurrentType);
			
			CurrentChild = Instantiate(info.Prefab, transform);

			if (info.OverrideCost)
			{
				InternalItemValue = info.Cost;
			}
			else
			{
				// Without an override the value is raised to the power 1.1. For example, 100
				// becomes about 158.5, 0 and 1 stay put, and values below 1 shrink.
				InternalItemValue = Mathf.Pow((float)InternalItemValue, 1.1f);
			}

			CustomBehaviour = info.GetCustomBehaviour();

			if (CustomBehaviour != null)
			{
				CustomBehaviour.AttachedItemBehaviour = this;
				CustomBehaviour.OnCreation();
			}
		}

		private void Update()
		{
			if (!GameStateController.Is(GameState.Simulation))
			{
				// Leaving Simulation removes every item without paying out.
				TriggerDestruction(harvest: false);
			}
		}

		private void FixedUpdate()
		{
			// Only horizontal exit is tested. Vertical position never triggers a harvest.
			if (IsNotWithinCanvas(RectTransform, FruitSpawner.Bounds))
			{
				TriggerDestruction();
			}
		}
		
		/// <summary>
		/// Function to check if the object is no longer within the canvas
		/// </summary>
		/// <param name="element">Fruit element to check</param>
		/// <param name="canvas">Parent to check against</param>
		/// <returns>If the fruit is no longer within the canvas and has left the screen</returns>
		private static bool IsNotWithinCanvas(RectTransform element, RectTransform canvas)
		{
			Vector3[] elementCorners = new Vector3[4];
			Vector3[] canvasCorners = new Vector3[4];

			element.GetWorldCorners(elementCorners);
			canvas.GetWorldCorners(canvasCorners);

			float canvasMinX = float.MaxValue, canvasMaxX = float.MinValue;

			// Calculate the bounds of the canvas in world space (X-axis only)
			foreach (Vector3 corner in canvasCorners)
			{
				canvasMinX = Mathf.Min(canvasMinX, corner.x);
				canvasMaxX = Mathf.Max(canvasMaxX, corner.x);
			}

			float elementMinX = float.MaxValue, elementMaxX = float.MinValue;

			// Calculate the bounds of the element in world space (X-axis only)
			foreach (Vector3 corner in elementCorners)
			{
				elementMinX = Mathf.Min(elementMinX, corner.x);
				elementMaxX = Mathf.Max(elementMaxX, corner.x);
			}

			// If any of the element's horizontal bounds are outside the canvas, return true
			return !(elementMinX > canvasMinX && elementMaxX < canvasMaxX);
		}
		
		/// <summary>
		/// Called when the item needs to be destroyed
		/// </summary>
		/// <param name="harvest">Gives the user the value of the item</param>
		public void TriggerDestruction(bool harvest = true)
		{
			// Destroy is deferred, so later calls before it happens are ignored and pay nothing.
			if (DestructionTriggered)
			{
				return;
			}

			DestructionTriggered = true;

			if (harvest)
			{
				// Pays the value before destroying.
				MoneyController.Add(InternalItemValue);
			}

			Object.Destroy(gameObject);
		}
	}
}
