// MessageBoxName: the names of the message boxes that code opens through a constant.
namespace UI.MessageBox
{
    public static class MessageBoxName
    {
        public const string SkillPreviewMessageBox = "SkillPreviewMessageBox";
    }
}
