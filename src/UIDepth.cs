using UnityEngine;

public class UIDepth : MonoBehaviour
{
	public int order;

	public bool isUI;

	/// <summary>
	/// Stays -1 until SetOrder first runs, so Start applies base order 0 only when no earlier call
	/// has set it.
	/// </summary>
	private int rootOrder = -1;

	private void Start()
	{
		if (rootOrder < 0)
		{
			SetOrder(rootOrder = 0);
		}
	}

	private void SetOrder(int rootOrder)
	{
		if (isUI)
		{
			Canvas canvas = GetComponent<Canvas>();
			if (canvas == null)
			{
				canvas = gameObject.AddComponent<Canvas>();
			}
			canvas.overrideSorting = true;
			canvas.sortingOrder = order + rootOrder;
		}
		else
		{
			// Renderers are shifted by the change in root order. On the first call Max(0, -1)
			// gives 0, so the full value is added. For example, going from 3 to 5 adds 2.
			SetRenderOrder(transform, rootOrder - Mathf.Max(0, this.rootOrder));
		}
		this.rootOrder = rootOrder;
	}

	private static void SetRenderOrder(Transform t, int rootOrderDelta)
	{
		Renderer renderer = t.GetComponent<Renderer>();
		if (renderer != null)
		{
			renderer.sortingOrder += rootOrderDelta;
		}
		for (int i = 0; i < t.childCount; i++)
		{
			UIDepth depth = t.GetChild(i).GetComponent<UIDepth>();
			// Child subtrees with a non-UI UIDepth are skipped here and left to their own
			// SetOrder.
			if (depth == null || depth.isUI)
			{
				SetRenderOrder(t.GetChild(i), rootOrderDelta);
			}
		}
	}

	/// <summary>
	/// Every UIDepth in the subtree gets the same root order.
	/// </summary>
	public static void ApplySortingOrderInViewTree(Transform t, int rootOrder)
	{
		UIDepth depth = t.GetComponent<UIDepth>();
		if (depth != null)
		{
			depth.SetOrder(rootOrder);
		}
		for (int i = 0; i < t.childCount; i++)
		{
			ApplySortingOrderInViewTree(t.GetChild(i), rootOrder);
		}
	}
}
