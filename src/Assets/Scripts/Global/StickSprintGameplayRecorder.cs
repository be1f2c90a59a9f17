/// <summary>
/// Records gameplay for sharing; in the editor the encoding of the video can be switched on for testing.
/// </summary>
public class StickSprintGameplayRecorder
{
    public static bool Debug_DoInEditorVideoEncoding;
}
