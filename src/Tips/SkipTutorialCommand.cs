namespace BRIREVAN.Tips
{
    /// <summary>
    /// What a SkipTutorialCommandEvent asks for: quit the tutorial, or show or hide the button
    /// that offers to skip it.
    /// </summary>
    public enum SkipTutorialCommand
    {
        SkipTutorial,
        ShowButton,
        HideButton
    }
}
