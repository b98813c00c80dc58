/*
 * Camera commands that cTHREADING's worker loop reads and carries out.
 */
namespace com.bratanix
{
    public enum ToDo
    {
        Nothing=0,
        MoveDown=1,
        MoveLeft=2,
        GoHone=3,
        MoveRight=4,
        MoveUp=5,
        ZoomIn=6,
        ZoomOut=7,
        AreaZoom=8
    }
}
