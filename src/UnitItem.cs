using UnityEngine;

/// <summary>
/// One slot of the shop: its icon, the preview shown while dragging, the placed unit and its price.
/// </summary>
[System.Serializable]
public class UnitItem {
    public RectTransform icon;
    public UnitPreviewModel previewModel;
    public GameObject itemModel;
    public int price;
}
