/*
 * Shows the numbered steps of the matrix-mode tutorial. ShowGuideDialog looks up the dialog name
 * for a step in GUIDE_DIALOGS and makes chosen cells of the LetterMatrix touchable. It frames the
 * target region with masks and moves the dialog's hand child between cell centres. Step 1 sets
 * guideShowing to true and step 4 sets it back to false, so callers are expected to go through the
 * steps in order. A back press dismisses the dialog and then notifies the MatrixModeMain that was
 * stored when the dialog was shown.
 */
using UnityEngine;

public class MatrixModeGuideDialog : GeneralDialog
{
    /// <summary>
    /// Entry 0 is empty so that indexes line up with the steps 1 to 5; a state of 0 matches no
    /// case.
    /// </summary>
    private static readonly string[] GUIDE_DIALOGS = new string[] { string.Empty, "MatrixModeGuide1", "MatrixModeGuide2", "MatrixModeGuide3", "MatrixModeGuide4", "MatrixModeGuide5" };

    MatrixModeMain mMatrixModeMain;

    public static MatrixModeGuideDialog ShowGuideDialog(int state, MatrixModeMain matrixModeMain, LetterMatrix letterMatrix, OnDialogClickDelegate onClick)
    {
        // Stays null for any state outside 1 to 5, which the method then returns.
        MatrixModeGuideDialog result = null;
        GameMain gameMain = matrixModeMain.m_GameMain;
        switch (state)
        {
            case 1:
                // Set only here and cleared in step 4, so it stays true through steps 2 and 3.
                letterMatrix.guideShowing = true;
                letterMatrix.SetCellTouchable(5, 1);
                letterMatrix.SetCellTouchable(5, 2);
                letterMatrix.SetCellTouchable(5, 3);
                letterMatrix.SetCellTouchable(5, 4);
                result = GeneralDialog.ShowGeneralDialog(GUIDE_DIALOGS[state], gameMain, onClick) as MatrixModeGuideDialog;
                // Top and Left masks come from the first cell of the run and Right and Bottom from
                // the last, so together they frame the four cells.
                RectTransform cell51 = letterMatrix.GetCell(5, 1), cell54 = letterMatrix.GetCell(5, 4);
                result.AddMask(cell51, Vector2.zero, MaskType.Top);
                result.AddMask(cell51, Vector2.zero, MaskType.Left);
                result.AddMask(cell54, Vector2.zero, MaskType.Right);
                result.AddMask(cell54, Vector2.zero, MaskType.Bottom);

                GameObject hand = SceneUtil.FindChild(result.gameObject, "hand");
                // Each cell centre goes from the cell's local space to world space and then into
                // the hand's local space, so the animation coordinates are in the hand's own
                // frame.
                Vector3 p1 = hand.transform.InverseTransformPoint(cell51.TransformPoint(cell51.rect.center));
                Vector3 p2 = hand.transform.InverseTransformPoint(cell54.TransformPoint(cell54.rect.center));
                TranslateAnimation t1 = new TranslateAnimation(p1.x, p1.y, p2.x, p2.y);
                t1.startDelay = 0.5f;
                t1.duration = 1f;
                TweenAnimation t2 = new TweenAnimation();
                t2.duration = 1f;
                // t1 moves the hand from p1 to p2, and t2 is a 1 s tween with no movement that
                // acts as a pause. Listing t1 again makes t2 lead back into t1.
                TweenAnimation.Sequence(t1, t2, t1);
                t1.Start(hand);
                break;
            case 2:
                letterMatrix.SetCellTouchable(4, 1);
                letterMatrix.SetCellTouchable(4, 2);
                letterMatrix.SetCellTouchable(4, 3);
                result = GeneralDialog.ShowGeneralDialog(GUIDE_DIALOGS[state], gameMain, onClick) as MatrixModeGuideDialog;
                RectTransform cell41 = letterMatrix.GetCell(4, 1), cell43 = letterMatrix.GetCell(4, 3);
                result.AddMask(cell41, Vector2.zero, MaskType.Top);
                result.AddMask(cell41, Vector2.zero, MaskType.Left);
                result.AddMask(cell43, Vector2.zero, MaskType.Right);
                result.AddMask(cell43, Vector2.zero, MaskType.Bottom);

                hand = SceneUtil.FindChild(result.gameObject, "hand");
                // The hand moves from (4,3) to (4,1), the opposite direction to step 1.
                p1 = hand.transform.InverseTransformPoint(cell43.TransformPoint(cell43.rect.center));
                p2 = hand.transform.InverseTransformPoint(cell41.TransformPoint(cell41.rect.center));
                t1 = new TranslateAnimation(p1.x, p1.y, p2.x, p2.y);
                t1.startDelay = 0.5f;
                t1.duration = 1f;
                t2 = new TweenAnimation();
                t2.duration = 1f;
                TweenAnimation.Sequence(t1, t2, t1);
                t1.Start(hand);
                break;
            case 3:
                // The four cells form a bent path. Only the first cell gets a Top mask and only
                // the last a Bottom mask, while every cell gets Left and Right masks, so the frame
                // follows the path.
                letterMatrix.SetCellTouchable(3, 2);
                letterMatrix.SetCellTouchable(2, 3);
                letterMatrix.SetCellTouchable(1, 3);
                letterMatrix.SetCellTouchable(0, 4);
                result = GeneralDialog.ShowGeneralDialog(GUIDE_DIALOGS[state], gameMain, onClick) as MatrixModeGuideDialog;
                RectTransform cell32 = letterMatrix.GetCell(3, 2), cell23 = letterMatrix.GetCell(2, 3),
                    cell13 = letterMatrix.GetCell(1, 3), cell04 = letterMatrix.GetCell(0, 4);
                result.AddMask(cell32, Vector2.zero, MaskType.Top);
                result.AddMask(cell32, Vector2.zero, MaskType.Left);
                result.AddMask(cell32, Vector2.zero, MaskType.Right);
                result.AddMask(cell23, Vector2.zero, MaskType.Left);
                result.AddMask(cell23, Vector2.zero, MaskType.Right);
                result.AddMask(cell13, Vector2.zero, MaskType.Left);
                result.AddMask(cell13, Vector2.zero, MaskType.Right);
                result.AddMask(cell04, Vector2.zero, MaskType.Left);
                result.AddMask(cell04, Vector2.zero, MaskType.Right);
                result.AddMask(cell04, Vector2.zero, MaskType.Bottom);

                hand = SceneUtil.FindChild(result.gameObject, "hand");
                Vector3 p0 = hand.transform.InverseTransformPoint(cell32.TransformPoint(cell32.rect.center));
                p1 = hand.transform.InverseTransformPoint(cell23.TransformPoint(cell23.rect.center));
                p2 = hand.transform.InverseTransformPoint(cell13.TransformPoint(cell13.rect.center));
                Vector3 p3 = hand.transform.InverseTransformPoint(cell04.TransformPoint(cell04.rect.center));
                TranslateAnimation t0 = new TranslateAnimation(p0.x, p0.y, p1.x, p1.y);
                t0.duration = 0.6f;
                t1 = new TranslateAnimation(p1.x, p1.y, p2.x, p2.y);
                t1.duration = 0.6f;
                TranslateAnimation t2_ = new TranslateAnimation(p2.x, p2.y, p3.x, p3.y);
                t2_.duration = 0.6f;
                t2 = new TweenAnimation();
                t2.duration = 1f;
                // Three 0.6 s legs make 1.8 s of travel from (3,2) to (0,4), followed by the 1 s
                // pause, before leading back into t0.
                TweenAnimation.Sequence(t0, t1, t2_, t2, t0);
                t0.startDelay = 0.5f;
                t0.Start(hand);
                break;
            case 4:
                // Cleared before this dialog is shown. This step unlocks no cells, masks the whole
                // letter area and has no hand animation.
                letterMatrix.guideShowing = false;
                result = GeneralDialog.ShowGeneralDialog(GUIDE_DIALOGS[state], gameMain, onClick) as MatrixModeGuideDialog;
                RectTransform letterRect = letterMatrix.GetLettersRect();
                result.AddMask(letterRect, Vector2.zero, MaskType.Top);
                result.AddMask(letterRect, Vector2.zero, MaskType.Left);
                result.AddMask(letterRect, Vector2.zero, MaskType.Right);
                result.AddMask(letterRect, Vector2.zero, MaskType.Bottom);
                break;
            case 5:
                // The last step shows only the dialog, with no masks or animation.
                result = GeneralDialog.ShowGeneralDialog(GUIDE_DIALOGS[state], gameMain, onClick) as MatrixModeGuideDialog;
                break;
        }
        // The reference is stored only when a dialog was created, which is why OnBackPressed
        // checks it for null.
        if (result != null)
        {
            result.mMatrixModeMain = matrixModeMain;
        }
        return result;
    }

    public override void OnBackPressed()
    {
        // The dialog is dismissed before MatrixModeMain is told about the back press.
        Dismiss();
        if (mMatrixModeMain != null)
        {
            mMatrixModeMain.OnGuideDialogBackPressed();
        }
    }
}
