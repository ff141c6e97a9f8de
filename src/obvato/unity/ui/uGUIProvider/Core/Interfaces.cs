namespace obvato.unity.ui.uGUIProvider.Core
{
    /// <summary>Marks a button widget.</summary>
    public interface IuGUIButton { }

    /// <summary>Marks the widget of the scene's EventSystem.</summary>
    public interface IEventSystem { }

    /// <summary>Marks the widget of the StandaloneInputModule.</summary>
    public interface IStandaloneInputModule { }
}
