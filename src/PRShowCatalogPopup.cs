/*
 * Handles a catalog choice: it applies the chosen group to the parent view, rebuilds that view's
 * catalog and then its tracks, and destroys the popup.
 */
using UnityEngine;

public class PRShowCatalogPopup : dLayout {

	PRShowView _parent;					// ホーム画面

	public PRShowView Parent {
		get {return _parent;}
		set {_parent = value;}
	}

	// Catalogボタンが押された場合
	public void btnCatalogTouch(int index) {
		PRUISound.Instance.playEffect(PRUISound.Effect.Btn_sub);

		// Parent must be set before a button is pressed. The int index is cast directly to a
		// CatalogGroup value.
		MS.CatalogGroup group = (MS.CatalogGroup)index;
		_parent.CurGroup = group;
		_parent.InitCatalog();
		_parent.InitTrack();

		Destroy(this.gameObject);
	}
}
