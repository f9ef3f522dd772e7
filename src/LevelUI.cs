/*
 * Represents one level node on the map. It collects the boards of its sets, redraws its sprite,
 * text colour and stars from its progress flags, and reacts to clicks. ReloadProgress reads Stars,
 * Current, Unlocked and Hard, so these flags must be settled first. That includes Hard, which
 * LoadData can switch on.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Serialization;

public class LevelUI : MonoBehaviour, IPointerClickHandler {
    public int LevelNumber;
    public LevelID ID;
    public float Stars;
    public UnityEvent OnClick;
    public bool Unlocked;
    public bool Current;
    public bool Hard;
    public LevelUIStarContainer StarsContainer;
    
    /// <summary>
    /// Holds one list per set; LoadData indexes it with set - 1, so set must be 1, 2 or 3.
    /// </summary>
    public List<CrozzleBoard>[] ValvirexBoards = { new List<CrozzleBoard>(),
    new List<CrozzleBoard>(), new List<CrozzleBoard>() };

    [ContextMenu("RemoveOffset")]
    public void RemoveOffset()
    {
        ID.level -= GetComponentInParent<MapController>().StartOffset;
    }

    public void LoadData(CrozzleBoard crozzle, int set)
    {
        // Hard only ever turns on: once any loaded board is hard, it stays true.
        if (!Hard)
        {
           Hard = crozzle.isHardCrozzle; 
        }
        ValvirexBoards[set - 1].Add(crozzle);
    }

    /// <summary>
    /// Later checks override earlier ones. Gold needs at least 3 stars, Current replaces it with
    /// cyan, and a locked level is gray whatever else holds. For example, Stars 3 with Current true
    /// gives cyan.
    /// </summary>
    [ContextMenu("reload")]
    public bool ReloadProgress(Sprite gray, Sprite grayHard, Sprite gold, Sprite goldHard, Sprite cyan, Sprite cyanHard, Color grayColor, Color grayHardColor,
        Color goldColor, Color goldHardColor, Color cyanColor, Color cyanHardColor, GameObject redEye)
    {

        var sprite    = gray;
        var textColor = grayColor;
        
        if (Hard) 
        {
            GameObject redEyeInstance = Instantiate(redEye);
            redEyeInstance.transform.SetParent(transform,false);
            redEyeInstance.transform.localPosition = Vector3.zero;
        }
        
        if (Stars >= 3)
        {
            sprite = Hard ? goldHard : gold;
            textColor = Hard ? goldHardColor : goldColor;

        }
        if (Current)
        {
            sprite    = Hard ? cyanHard : cyan;
            textColor = Hard ? cyanHardColor : cyanColor;
        }
        if (!Unlocked)
        {
            sprite    = Hard ? grayHard : gray;
            textColor = Hard ? grayHardColor : grayColor;
        }
        // Stars are shown only on an unlocked level that has more than zero stars.
        StarsContainer.DisplayContainer(Unlocked && Stars > 0);
        StarsContainer.SetStarAmount(Stars);
        GetComponent<SpriteRenderer>().sprite = sprite;
        var text = GetComponentInChildren<TextMeshPro>();
        text.color = textColor;
        if (Hard){
            var pos = text.transform.localPosition;
            pos.y = 0;
            text.transform.localPosition = pos;
            StarsContainer.transform.localPosition += new Vector3(0,0.2f,0);
        }

        return Stars >= 3;
    }
    public void LaunchLevel() {
        SceneManager.LoadScene(2);
    }

    /// <summary>
    /// The click animation plays even on a locked level; only the OnClick invocation is gated by
    /// Unlocked.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData) {
        if (Unlocked && OnClick != null) {
            OnClick.Invoke();
        }
        GetComponent<Animator>().SetTrigger("Click");
    }

    /// <summary>
    /// Opens the level after half a second without checking Unlocked.
    /// </summary>
    public IEnumerator RemoteOpen() {
        yield return new WaitForSeconds(0.5f);
        OnClick.Invoke();
    }
}
