using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Valvirex.API;
using UnityEngine.Events;

[CreateAssetMenu]
public class OfflineCrozzleData : ScriptableObject
{
    public List<CrozzleBoard> valvirex = new List<CrozzleBoard>();

    public List<string> CrozzleIDs;

    /// <summary>
    /// Requests go out only after auth is set up. Results append to valvirex, which is never
    /// cleared here, so calling this twice adds boards again.
    /// </summary>
    public void LoadValvirex()
    {
        Singleton<ServerAPI>.Instance.SetUpAuth(() =>
        {
            for (int i = 0; i < CrozzleIDs.Count; i++)
            {
                // Copied per iteration so each callback keeps its own position.
                int index = i;
                Valvirex.API.Valvirex.Get(CrozzleIDs[i], result =>
                {
                    CrozzleBoard board = result.crozzle;
                    // Every three consecutive IDs share one level: indices 0 to 2 get offset 0,
                    // and 3 to 5 get offset 1.
                    board.level_id = new LevelID(1, 1, 1).Add(index / 3).ToString();
                    valvirex.Add(board);
                });
            }
        });
    }
    /// <summary>
    /// Callbacks can finish in any order. This reorders by level_id, which compares as strings.
    /// </summary>
    public void Sort()
    {
        valvirex = valvirex.OrderBy(board => board.level_id).ToList();
    }

}
