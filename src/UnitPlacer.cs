/*
 * Lets the player drag a unit from a row of UI icons onto the map and place it for its price.
 * Initialize needs Awake to have set the static instance. It builds icon and image lists parallel
 * to items and shows only the units listed in the profile. Each frame while nothing is dragged,
 * the hovered affordable icon is found. Pressing on that icon spawns a preview, and moving the
 * mouse updates the preview's position and look. Releasing destroys the preview and, if the spot
 * is free and on the Unit Place Zone layer, charges the price and spawns the unit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UnitPlacer : MonoBehaviour {
    private static UnitPlacer Instance;

    [SerializeField] private RectTransform itemsHolder;
    [SerializeField] private List<UnitItem> items;
    
    private readonly List<RectTransform> icons = new();
    private readonly List<Image> itemImages = new();

    private int currentIcon;
    private bool hoveringOver;
    private bool isDragging;

    private int currentItemCredits;

    private UnitPreviewModel currentPreview;

    private Camera mainCamera;

    void Awake() {
        Instance = this;
    }

    private static bool HasInstance => Instance;
    
    public static void Initialize() {
        Instance.items.ForEach(x => { Instance.icons.Add(x.icon); });
        Instance.items.ForEach(x => { Instance.itemImages.Add(x.icon.GetComponent<Image>()); });
        
        Instance.mainCamera = Camera.main;

        Instance.items.ForEach(x => { x.icon.gameObject.SetActive(false); });
        // Profile entries are indices into items.
        GameManager.Profile.units.ForEach(x => { Instance.items[x].icon.gameObject.SetActive(true); });
    }
    
    void Update() {
        if (!isDragging) {
            FindCurrentIcon();
        }

        if (hoveringOver && Input.GetMouseButtonDown(0)) {
            OnDragStart();
        } else if (isDragging && Input.GetMouseButtonUp(0)) {
            OnDragEnd();
        } else if (isDragging) {
            Drag();
        }
    }

    private void OnDragStart() {
        if (isDragging) return;

        isDragging = true;
        currentPreview = Instantiate(items[currentIcon].previewModel);
        // The price is fixed when the drag begins.
        currentItemCredits = items[currentIcon].price;
    }

    private void Drag() {
        if (!isDragging) return;

        var ray = mainCamera.ScreenPointToRay(Input.mousePosition);
        // Casts up to 100 units against every layer, ignoring trigger colliders.
        if (!Physics.Raycast(ray, out var hit, 100, ~0, QueryTriggerInteraction.Ignore)) {
            throw new Exception("Raycast has hit nothing :(");
        }
        currentPreview.transform.position = hit.point;
        
        if (currentPreview.Overlapping || hit.collider.gameObject.layer != LayerMask.NameToLayer("Unit Place Zone")) {
            currentPreview.SetInvalid();
        } else {
            currentPreview.SetValid();
        }
    }

    private void OnDragEnd() {
        if (!isDragging) return;

        isDragging = false;

        // This is read before the preview is destroyed, since the flag lives on the preview.
        var overlapping = currentPreview.Overlapping;
        
        Destroy(currentPreview.gameObject);

        if (overlapping) {
            return;
        }
        
        var ray = mainCamera.ScreenPointToRay(Input.mousePosition);
        if (!Physics.Raycast(ray, out var hit, 100, ~0, QueryTriggerInteraction.Ignore)) {
            throw new Exception("Raycast has hit nothing :(");
        }

        if (hit.collider.gameObject.layer != LayerMask.NameToLayer("Unit Place Zone")) {
            return;
        }

        GameManager.RemoveCredits(currentItemCredits);
        
        Instantiate(items[currentIcon].itemModel, hit.point, Quaternion.identity);
    }

    private void FindCurrentIcon() {
        var mousePos = (Vector2)Input.mousePosition;

        // Gets the mouse position in itemsHolder's local space, which is compared below against
        // icon corners converted into the same space.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(itemsHolder, mousePos, mainCamera, out var pos);

        for(var i = 0; i < icons.Count; i++) {
            var icon = icons[i];
            // Icons of units the level does not offer are hidden and cannot be hovered.
            if (!icon.gameObject.activeSelf) continue;
            
            // Unaffordable icons are dimmed to half alpha and can't be hovered.
            if (items[i].price > GameManager.Credits) {
                itemImages[i].color = new Color(1f, 1f, 1f, 0.5f);
                hoveringOver = false;
                currentIcon = 0;
            }
            else {
                itemImages[i].color = new Color(1f, 1f, 1f, 1f);
                var corners = new Vector3[4];
                icon.GetWorldCorners(corners);

                for (int j = 0; j < 4; j++)
                    corners[j] = itemsHolder.InverseTransformPoint(corners[j]);

                // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so corners
                // 0 and 2 give the x range and corners 0 and 1 give the y range.
                var minimumX = corners[0].x;
                var maximumX = corners[2].x;

                var minimumY = corners[0].y;
                var maximumY = corners[1].y;

                if (pos.x >= minimumX && pos.x <= maximumX && pos.y >= minimumY && pos.y <= maximumY) {
                    currentIcon = i;
                    hoveringOver = true;
                    Debug.Log("Hovering over " + i);
                    // The first matching icon wins.
                    return;
                }
            }
        }
        
        // Index 0 is the fallback when nothing is hovered; with hoveringOver false, it cannot
        // start a drag.
        hoveringOver = false;
        currentIcon = 0;
    }
}
