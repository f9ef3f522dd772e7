/*
 * Turns this object's Image into a raycast blocker when the player runs out of moves, and makes it
 * pass-through again once moves are bought.
 */
using UnityEngine;
using UnityEngine.UI;

public class DragPreventController : MonoBehaviour
{
    private Image image;

    private void Awake()
    {
        EventManager.Instance.AddListener<OutOfMovesEvent>(OnOutOfMoves);
        EventManager.Instance.AddListener<MovesBoughtEvent>(OnMovesBought);
        image = GetComponent<Image>();
    }

    private void OnOutOfMoves(OutOfMovesEvent e)
    {
        image.raycastTarget = true;
    }

    private void OnMovesBought(MovesBoughtEvent e)
    {
        image.raycastTarget = false;
    }
}
