/**
 * The manager of all layers. 
 * All layers are managed in a List, and only one layer is showed. 
 * When enter a new layer while current layer is enter animating, 
 * this enter will be defered until current enter animation ended.
 */

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LayerManager : MonoBehaviour
{
	public const int SORTING_ORDER_DELTA = 100;
	
	/// container of all the layers
	public Transform m_Container;
	/// default layer enter animation
	public TextAsset m_LayerDefaultEnterAnimation;
	/// default layer exit animation
	public TextAsset m_LayerDefaultExitAnimation;
	/// default dialog enter animation
	public TextAsset m_DialogDefaultEnterAnimation;
	/// default dialog exit animation
	public TextAsset m_DialogDefaultExitAnimation;
	/// layers created and managed by LayerManager
	public List<LayerMain> m_Layers = new List<LayerMain>();
	
	LayerMain mCurrentLayer;
	bool mLayerAnimating;	// Has layer current layer (See CurrentLayer) animation not stop yet.
	
	//--- we suppose there must be 1 animating layer only at any time (for simplify) ! --

	List<LayerMain> mLayerStack = new List<LayerMain> ();	// use mLayerStack.Count instead of creat a member variable like "mLayerStackCout"
	/// <summary>
	/// The three deferred lists are parallel and are always added to and removed from together, as
	/// are the two disappearing lists.
	/// </summary>
	List<string> mDeferredAddingLayerNames = new List<string> ();
	List<bool> mDeferredAddingLayerAnimates = new List<bool> ();
	List<Message> mDeferredAddingLayerMessages = new List<Message> ();
	List<LayerMain> mDisappearingLayers = new List<LayerMain> ();
	List<bool> mDisappearingLayersAnimates = new List<bool> ();
	/// <summary>
	/// Half-open range [begin, end) of stack entries that PopToLayer drops after the next enter
	/// animation; equal values mean nothing to drop.
	/// </summary>
	int mLayerToRemoveBegin;
	int mLayerToRemoveEnd;

	bool mIsAppPausing;
	[NonSerialized] public int mBannerHeight;
	BannerLayoutAnimation mBannerLayoutAnimation;

	/**
	 * if a layer can't be clicked, false will be returned
	 * @param layerMain	check layer
	 */
	public bool CanClick(LayerMain layerMain)
	{
		if (mLayerAnimating) return false;
		if (layerMain == mCurrentLayer) return true;
		// The layer just under a translucent top layer still accepts clicks.
		if (	mLayerStack.Count >= 2 &&
				mLayerStack[mLayerStack.Count - 2] == layerMain &&
				!mLayerStack[mLayerStack.Count - 1].IsOpaque()
		) return true;
		return false;
	}

	/**
	 * get the currect layer (layer on top)
	 */
	public LayerMain GetCurrentLayer()
	{
		return mCurrentLayer;
	}	

	public LayerMain GetUnderLayer()
	{
		// Throws if fewer than two layers are stacked.
		return mLayerStack[mLayerStack.Count - 2];
	}

	/**
	 * check whether the given layer is the current layer
	 * @param layer		check layer name
	 */
	public bool IsCurrentLayer(string layer)
	{
		return mCurrentLayer != null && mCurrentLayer.name == layer;
	}
	
	void SetLayerSortingOrder(LayerMain layer, int order)
    {
		Canvas canvas = layer.GetComponent<Canvas>();
		// A Canvas with a GraphicRaycaster is added when missing, so override sorting works and
		// the layer still receives clicks.
		if (canvas == null)
		{
			canvas = layer.gameObject.AddComponent<Canvas>();
			layer.gameObject.AddComponent<GraphicRaycaster>();
		}
		canvas.overrideSorting = true;
		canvas.sortingOrder = order;
		layer.sortingOrder = order;
		UIDepth.ApplySortingOrderInViewTree(layer.transform, order);
	}

	/**
	 * call to enter into a new layer
	 * @param layer		new layer name to enter
	 */
	public LayerMain PushLayer(string layer)
	{
		return PushLayer(layer, true, null);
	}

	public LayerMain PushLayer(string layer, Message msg)
	{
		return PushLayer(layer, true, msg);
	}

	public LayerMain PushLayer(string layer, bool animate)
	{
		return PushLayer(layer, animate, null);
	}

	/**
	 * call to enter into a new layer
	 * @param layer		new layer name to enter
	 * @param animate	animate when entering
	 */
	public LayerMain PushLayer(string layer, bool animate, Message msg)
	{
		// Pushing the current layer again only delivers the message.
		if (IsCurrentLayer(layer)) {
			if (msg != null) {
				DispatchMessage(layer, msg);
			}
			return mCurrentLayer;
		}
		
		// if animating, defer this calling to after ending the animation
		if (mLayerAnimating) {
			// A layer already queued keeps its first animate flag and message; later requests for
			// it are dropped. Null means not shown yet.
			if (!mDeferredAddingLayerNames.Contains(layer)) {
				mDeferredAddingLayerNames.Add(layer);
				mDeferredAddingLayerAnimates.Add(animate);
				mDeferredAddingLayerMessages.Add(msg);
			}
			return null;
		}

		// Set before OnShow and the animation so pushes made from those callbacks are deferred.
		mLayerAnimating = true;

		// destroy layer in stack, if exist
		for (int i = 0; i < mLayerStack.Count - 1; i++) {
			if (mLayerStack[i].name == layer) {
				mLayerStack.RemoveAt(i);
				break;
			}
		}
		
		for (int i = 0; i < m_Layers.Count; i++) {
			if (m_Layers[i].name == layer) {
				if (mCurrentLayer != m_Layers[i]) {
					// The new layer sorts one delta above the current one, e.g. an opaque layer at
					// 0 gives a dialog 100 and a second dialog 200.
					int sortingOrder = mCurrentLayer == null ? 0 : mCurrentLayer.sortingOrder;
				
					mCurrentLayer = m_Layers[i];
					mLayerStack.Add(m_Layers[i]);
					
					m_Layers[i].transform.SetAsLastSibling();
					m_Layers[i].gameObject.SetActive(true);

					SetLayerSortingOrder(m_Layers[i], sortingOrder + SORTING_ORDER_DELTA);

					m_Layers[i].OnShow();

					SetBannerHeightInLocal(mBannerHeight);
				}
				
				TextAsset enterAni = m_Layers[i].m_EnterAnimation;
				if (enterAni == null)
					enterAni = m_Layers[i].IsDialog() ? m_DialogDefaultEnterAnimation : m_LayerDefaultEnterAnimation;

				// The first layer on an empty stack never animates.
				if (animate && enterAni != null && mLayerStack.Count > 1) {
					
					KeyFrameAnimation ani = UIAnimationManager.StartAnimation(enterAni, m_Layers[i].transform);
					ani.endListener = OnEnterAnimationEnd;
					if (m_Layers[i].m_NormalAnimation) {
						ani.nextAnimation = m_Layers[i].m_NormalAnimation;
					}

				} else {
					
					OnEnterAnimationEnd(null);
					
				}

				if (msg != null) {
					DispatchMessage(layer, msg);
				}

				return m_Layers[i];
			}
		}

		// Cleared before throwing so later pushes are not blocked forever.
		mLayerAnimating = false;
		throw new Exception("Can not find layer " + layer);
	}

	/**
	 * call to return to the previous layer
	 */
	public LayerMain PopLayer()
	{
		return PopLayer(true);
	}
	
	public LayerMain PopLayer(bool animEnable)
	{
		if (mLayerAnimating) return null;

		if (mLayerStack.Count <= 0) return null;
		mLayerAnimating = true;

		// bring new top layer to front
		LayerMain top = mLayerStack[mLayerStack.Count - 1];
		if (mLayerStack.Count >= 2)
		{
			LayerMain newTop = mLayerStack[mLayerStack.Count - 2];
			mCurrentLayer = newTop;

			// A translucent top left this layer active, so it gets OnTranslucentShow instead of
			// OnShow.
			if (top.IsOpaque()) {
				newTop.OnShow();
			} else {
				newTop.OnTranslucentShow();
			}

			SetBannerHeightInLocal(mBannerHeight);

			newTop.transform.SetAsLastSibling();
			newTop.gameObject.SetActive(true);
		}
		else
		{
			mCurrentLayer = null;
		}

		// play exit animation
		top.transform.SetAsLastSibling();
		TextAsset exitAniXml = top.m_ExitAnimation;
		if (exitAniXml == null)
			exitAniXml = top.IsDialog() ? m_DialogDefaultExitAnimation : m_LayerDefaultExitAnimation;

		if (exitAniXml != null && animEnable)
		{
			UIAnimation ani = UIAnimationManager.StartAnimation(exitAniXml, top.transform);
			ani.endListener = OnExitAnimationEnd;
			top.OnExitAnimationStart();
		}
		else
		{
			top.OnExitAnimationStart();
			OnExitAnimationEnd(null, animEnable);
		}

		return top;
	}

	/**
	 * call to return to a previous layer
	 * @param layer		layer name to return to
	 */
	public LayerMain PopToLayer(string layer)
	{
		// if animating, return
		if (mLayerAnimating) {
			return null;
		}
	
		if (IsCurrentLayer(layer)) {
			return mCurrentLayer;
		}
		
		int index = 0;
		// destroy layer in stack, if exist
		for (;index < mLayerStack.Count - 1; index++) {
			if (mLayerStack[index].name == layer) {
				mLayerStack.RemoveAt(index);
				break;
			}
		}
		
		mLayerToRemoveBegin = index;
		mLayerToRemoveEnd = mLayerStack.Count;
		
		return PushLayer(layer);
	}

	void LogStack(string info)
	{
		string str = string.Empty;
		for (int i = 0; i < mLayerStack.Count; i++) {
			str += mLayerStack[i].name + ", ";
		}
		Debug.Log(info + " | layers=" + str);
	}

	public void OnEnterAnimationEnd(UIAnimation anim)
	{
		if (mCurrentLayer != null)
		{
			if (mCurrentLayer.IsOpaque())
			{
				// make layers under current layer (excludes current layer) sleep
				for (int i = 0; i < mLayerStack.Count - 1; i++) {
					// if next layer was active
					if (mLayerStack[i].gameObject.activeSelf) {
						mLayerStack[i].OnHide();
						mLayerStack[i].gameObject.SetActive(false);
					}
				}
			}
			else if (mLayerStack.Count >= 2)
			{
				mLayerStack[mLayerStack.Count-2].OnTranslucentHide();
			}
		}

		if (mCurrentLayer != null)
		{
			if (mCurrentLayer.IsOpaque())
			{
				// Reset to 0 once fully entered, since the layers beneath it are already hidden.
				SetLayerSortingOrder(mCurrentLayer, 0);
			}
			
			mCurrentLayer.OnEnterAnimationEnd();
		}
		
		// Done before clearing the animating flag so no push runs against the old entries.
		if (mLayerToRemoveBegin < mLayerToRemoveEnd)
		{
			for (int i = mLayerToRemoveBegin; i < mLayerToRemoveEnd; i++) {
				if (mLayerStack[i].gameObject.activeSelf) {
					mLayerStack[i].OnHide();
					mLayerStack[i].gameObject.SetActive(false);
				}
			}
			mLayerStack.RemoveRange(mLayerToRemoveBegin, mLayerToRemoveEnd - mLayerToRemoveBegin);
			mLayerToRemoveBegin = mLayerToRemoveEnd = 0;
		}

		mLayerAnimating = false;

		// Pending dialog dismissals run before any deferred push.
		if (mDisappearingLayers.Count > 0)
		{
			// If next exit layer is current layer, continue exit animation.
			// Otherwise, we should wait for him to be current layer to start the exit animation,
			// and go on with the process as mLayerStack.Count>0 branch below.
			if (IsCurrentLayer(mDisappearingLayers[0].name))
				PopLayer(mDisappearingLayersAnimates[0]);
		}
		else
		{
			OnDeferredAddLayer();
		}
	}

	public void OnExitAnimationEnd(UIAnimation anim)
	{
		OnExitAnimationEnd(anim, true);
	}

	public void OnExitAnimationEnd(UIAnimation anim, bool animEnable)
	{
		// destroy
		LayerMain top = mLayerStack[mLayerStack.Count - 1];
		top.OnHide();
		top.gameObject.SetActive(false);
		mLayerStack.RemoveAt(mLayerStack.Count - 1);
		for (int i = 0; i < mDisappearingLayers.Count; i++)
			if (top == mDisappearingLayers[i])
			{
				mDisappearingLayers.RemoveAt(i);
				mDisappearingLayersAnimates.RemoveAt(i);
				break;
			}

		// Removed from m_Layers so a later AddLayer of the same name does not throw.
		if (top.m_DestroyOnClose)
		{
			m_Layers.Remove(top);
			UnityEngine.Object.Destroy(top.gameObject);
		}
		
		mLayerAnimating = false;

		if (mDisappearingLayers.Count > 0)
		{
			// If next exit layer is current layer, continue exit animation.
			// Otherwise, we should wait for him to be current layer to start the exit animation,
			// and go on with the process as mLayerStack.Count>0 branch below.
			if (IsCurrentLayer(mDisappearingLayers[0].name))
				PopLayer(mDisappearingLayersAnimates[0]);
		}
		else
		{
			OnDeferredAddLayer();
		}
	}

	void OnDeferredAddLayer()
	{
		// Runs one deferred push; the rest follow as each later animation ends.
		if (mDeferredAddingLayerNames.Count > 0) {
			string layer = mDeferredAddingLayerNames[0];
			mDeferredAddingLayerNames.RemoveAt(0);
			bool animate = mDeferredAddingLayerAnimates[0];
			mDeferredAddingLayerAnimates.RemoveAt(0);
			Message msg = mDeferredAddingLayerMessages[0];
			mDeferredAddingLayerMessages.RemoveAt(0);
			PushLayer(layer, animate, msg);
		}
	}

	/** 
	 * dispatch message to the layer with the given name
	 */
	public void DispatchMessage(string layer, Message msg)
	{
		for (int i = 0; i < m_Layers.Count; i++) {
			// Moves on to another layer of the same name when HandleMessage returns false.
			if (m_Layers[i].name == layer && m_Layers[i].HandleMessage(msg)) {
				return;
			}
		}
	}
	
	protected void InitLayers()
	{
		for (int i = 0; i < m_Layers.Count; i++) {
			m_Layers[i].gameObject.SetActive(false);
		}
	}

	/**
	 * Used for dynamically adding layer.
	 * Dup layer causes exception.
	 */
	public LayerMain AddLayer(GameObject prefab)
	{ 
		GameObject go = UnityEngine.Object.Instantiate(prefab, m_Container);
		
		// delete (Clone) at the tail of name
		if (go.name.EndsWith("(Clone)")) {
			// 7 is the length of "(Clone)".
			go.name = go.name.Substring(0, go.name.Length - 7);
		}
		
		SceneUtil.ResetTransformOnAttachToCanvas(go, true);

		go.SetActive(false);
		LayerMain layerMain = go.GetComponent<LayerMain>();
		
		foreach (LayerMain main in m_Layers) {
			if (main.name == layerMain.name) {
				throw new Exception("This Layer " + layerMain.name + " is already added!");
			}
		}
		
		m_Layers.Add(layerMain);
		
		PushLayer(layerMain.name);
		
		return layerMain;
	}

	public void DismissDialogs()
	{
		bool change = false;
		// Walks down from the top and stops at the first non-dialog; the collected dialogs pop one
		// by one without animation through the exit callbacks.
		for (int i = mLayerStack.Count - 1; i >= 0; i--)
		{
			if (mLayerStack[i].IsDialog())
			{
				if (!mDisappearingLayers.Contains(mLayerStack[i]))
				{
					mDisappearingLayers.Add(mLayerStack[i]);
					mDisappearingLayersAnimates.Add(false);
				}

				change = true;
			}
			else
				break;
		}

		if (change)
			PopLayer(false);
	}
	
	/**
	 * get a layer with the given name. null will be returned if layer not found
	 */
	public LayerMain GetLayer(string layer)
	{
		foreach (LayerMain main in m_Layers) {
			if (main.name == layer) {
				return main;
			}
		}
		return null;
	}

	/**
	 * check whether the given layer is attached to screen
	 */
	public bool IsLayerAttached(string layer)
	{
		return GetLayer(layer) != null;
	}

	public bool IsAppPausing()
	{
		return mIsAppPausing;
	}

	protected void OnAppResume(float pauseDuration)
	{
		mIsAppPausing = false;
		foreach (LayerMain layer in m_Layers) {
			layer.OnAppResume(pauseDuration);
		}
	}
	
	protected void OnAppPause()
	{
		mIsAppPausing = true;
		foreach (LayerMain layer in m_Layers) {
			layer.OnAppPause();
		}
	}

	protected void SetBannerHeightInLocal(int bannerHeight)
	{
		// Animates only when the height changes; a repeat call with the same height snaps the
		// layout instead.
		bool animate = (mBannerHeight != bannerHeight);
		mBannerHeight = bannerHeight;

		if (mCurrentLayer == null || !mCurrentLayer.m_BannerLayoutEnable) return;
		
		// A layer that returns true lays itself out for the banner.
		if (mCurrentLayer.OnBannerChange(bannerHeight)) {
			return;
		}
		
		RectTransform rt = mCurrentLayer.transform as RectTransform;
		float delta = rt.offsetMin.y;
		if (delta == bannerHeight) return;
		
		if (animate == false) {
			rt.offsetMin = new Vector2(0f, bannerHeight);
			mCurrentLayer.OnBannerChange(bannerHeight);
		} else {
			if (mBannerLayoutAnimation == null) {
				mBannerLayoutAnimation = new BannerLayoutAnimation();
				mBannerLayoutAnimation.interpolator = InterpolatorFactory.Get("ease-out 2");
			}
			mBannerLayoutAnimation.Start(delta, bannerHeight, mCurrentLayer);
		}
	}

	class BannerLayoutAnimation : TweenAnimation {
		public float	mStart;
		public float	mEnd;
		public LayerMain mLayer;
		
		public void Start(float start, float end, LayerMain layer)
		{
			mStart = start;
			mEnd = end;
			mLayer = layer;
			
			// ms / 100 * unit_duration
			duration = Mathf.Max(0f, mEnd - mStart) / 100f * 0.35f;
			
			Start(layer.gameObject);
		}
		
		protected override void DoTransform(float t, Transform tr)
		{
			float offset = Mathf.Lerp(mStart, mEnd, t);
			(tr as RectTransform).offsetMin = new Vector2(0f, offset);
			mLayer.OnBannerChange((int) offset);
		}
	}
	
}
