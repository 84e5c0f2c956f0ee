using UnityEngine;

public class UIDepth : MonoBehaviour
{
	public int order;

	public bool isUI;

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
				canvas = base.gameObject.AddComponent<Canvas>();
			}
			canvas.overrideSorting = true;
			canvas.sortingOrder = order + rootOrder;
		}
		else
		{
			SetRenderOrder(base.transform, rootOrder - Mathf.Max(0, this.rootOrder));
		}
		this.rootOrder = rootOrder;
	}

	private static void SetRenderOrder(Transform t, int rootOrderDelta)
	{
		Renderer component = t.GetComponent<Renderer>();
		if (component != null)
		{
			component.sortingOrder += rootOrderDelta;
		}
		for (int i = 0; i < t.childCount; i++)
		{
			UIDepth depth = t.GetChild(i).GetComponent<UIDepth>();
			if (depth == null || depth.isUI)
			{
				SetRenderOrder(t.GetChild(i), rootOrderDelta);
			}
		}
	}

	public static void ApplySortingOrderInViewTree(Transform t, int rootOrder)
	{
		UIDepth component = t.GetComponent<UIDepth>();
		if (component != null)
		{
			component.SetOrder(rootOrder);
		}
		for (int i = 0; i < t.childCount; i++)
		{
			ApplySortingOrderInViewTree(t.GetChild(i), rootOrder);
		}
	}
}
