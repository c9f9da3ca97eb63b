/*
 * Once at Start, shrinks this RectTransform inward by the SDK's safe-area insets: right and top
 * pull in the upper corner, and left and bottom push in the lower corner.
 */
using UnityEngine;
using lygame;

public class FitSafeArea : MonoBehaviour
{

    private struct SafeArea
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    private RectTransform _selfRect;
    void Start()
    {
        _selfRect = this.GetComponent<RectTransform>();
        lygame.Rect safeArea = LyGames.getSafeInsets();

        _selfRect.offsetMax -= new Vector2(safeArea.right, safeArea.top);
        _selfRect.offsetMin += new Vector2(safeArea.left, safeArea.bottom);

    }
}
