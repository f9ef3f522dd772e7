/*
 * Builds the scrolling world by stacking one map prefab per unlocked map under this object and
 * sharing one MapMover for dragging and scroll limits. Start records the player's current map,
 * loads maps 1 to that number, then fills each map's buttons, selectors and loot boxes. LoadNext
 * appends one more map when a MapController reports its map done. Opening a loot box shows the
 * view and turns off the map's colliders; closing resets the view, turns them back on and
 * refreshes the points.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class MapTheme : Singleton<MapTheme> {
    public int UnlockedMaps;
    public List<MapController> MapControllers = new List<MapController>();
    public GameObject LootBoxView;

    MapMover mover;

    #region Loading Mechanisms
    public MapController LoadTheme(int id) {
        GameSkin skin = Singleton<NoResourceLoader>.Instance.Themes[id.ToString()];
        GameObject map = Instantiate(skin.MapPrefab);

        EventTrigger.Entry entry = new EventTrigger.Entry() {
            eventID = EventTriggerType.Drag
        };
        entry.callback.AddListener((data) => {
            mover.Drag(data);
        });

        map.AddComponent<EventTrigger>().triggers.Add(entry);

        // The prefab's own MapMover is removed so only this object's mover handles drags and
        // limits.
        Destroy(map.GetComponent<MapMover>());

        CombineMaps(map);

        MapController mapController = map.GetComponent<MapController>();
        mapController.SetSkin(skin);
        return mapController;
    }
    #endregion

    // Use this for initialization
    public void Start()
    {
        UnlockedMaps = PlayerData.currentLevel.map;

        MapControllers = new List<MapController> ();
        // mover must be set before LoadTheme runs, since the drag listener and CombineMaps both
        // use it.
        mover = GetComponent<MapMover> ();

        for (int i = 1; i <= UnlockedMaps; i++)
            MapControllers.Add(LoadTheme(i));

        Initialize();
    }

    [ContextMenu("next")]
    public void LoadNext() {
        // Pre-increments UnlockedMaps, so with 2 maps loaded this loads map 3.
        MapController map = LoadTheme(++UnlockedMaps);
        map.PrepareMap(FindObjectOfType<LevelSelectController>());
    }

    public void CombineMaps(GameObject map) {
        mover.SetCameraSize();

        Vector3 oldPos = map.transform.position;

        map.transform.SetParent(transform, false);

        // Keeps the prefab's own position, now relative to this object, so each map prefab sits
        // where it was laid out in the stack.
        map.transform.localPosition = oldPos;

        BoxCollider2D[] colliders = map.transform.GetChild(0).GetComponentsInChildren<BoxCollider2D>(false);
        // The scroll minimum comes from the last collider under the map's first child: with this
        // object at y 0, that collider at y -20 with half-height 1 and a camera size of 5, the
        // minimum is 0 + 20 - 1 + 5 = 24.
        mover.SetMin(transform.position.y - colliders[colliders.Length - 1].transform.position.y - colliders[colliders.Length - 1].bounds.extents.y + Camera.main.orthographicSize);
    }

    void Initialize() {
        Singleton<PointsController>.Instance.Refresh();

        LevelSelectController selectController = FindObjectOfType<LevelSelectController>();

        foreach (MapController mapController in MapControllers) {
            mapController.LoadDataIntoUI(PlayerData.valvirex, PlayerData.progress.games);
            mapController.SetSelector(selectController);

            // SetLootBoxSelector reads the LootBoxes lookup that LoadDataIntoUI has just built, so
            // it has to come after it.
            mapController.SetLootBoxSelector();
        }

        // Cleared after every map's pass, so the win animation plays just once per return to the map.
        CrossSceneDataReceiver.PlayerJustWonGame = false;
    }

    public void OnLootBoxUIClick(LootBoxUI lootbox) {
        LootBoxView.SetActive(true);
        lootbox.gameObject.SetActive(false);

        List<BoxCollider2D> boxColliders = new List<BoxCollider2D>();

        // GetComponentsInChildren skips inactive objects by default, so only colliders on active
        // children are turned off here.
        boxColliders.AddRange(gameObject.GetComponentsInChildren<BoxCollider2D>());

        foreach (BoxCollider2D collider in boxColliders) {
            collider.enabled = false;
        }
    }

    public void OnCloseLootBoxUIClick() {       
        // resetView runs before the view is hidden, since its tag search only finds active
        // objects.
        LootBoxView.GetComponent<LootBoxViewController>().resetView();
        LootBoxView.SetActive(false);

        List<BoxCollider2D> boxColliders = new List<BoxCollider2D>();

        boxColliders.AddRange(gameObject.GetComponentsInChildren<BoxCollider2D>());

        foreach (BoxCollider2D collider in boxColliders) {
            collider.enabled = true;
        }

        if (Singleton<PointsController>.Instance != null)
        {
            Singleton<PointsController>.Instance.Refresh();
        }

        Debug.Log("LootBoxClosed!");
    }
}
