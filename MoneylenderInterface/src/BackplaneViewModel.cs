/*
 * Holds three settable flags and a content object for binding, each kept in a backing field that
 * is passed by reference to the base class's SetProperty, and satisfies IBackplane.
 */
using MoneylenderInterface.BackplaneProcess;
using System.Windows;

public class BackplaneViewModel : NotifyPropertyChangedBase, IBackplane
{
    bool canBack;
    public bool CanBack
    {
        get => canBack;
        set => SetProperty( () => CanBack, ref canBack, value );
    }
    bool canNext;
    public bool CanNext { 
        get => canNext;
        set => SetProperty( () => CanNext, ref canNext, value );
    }

    bool canFinish;
    public bool CanFinish { 
        get => canFinish;
        set => SetProperty( () => CanFinish, ref canFinish, value );
    }

    object currentContent;
    public object CurrentContent
    {
        get => currentContent;
        set => SetProperty( () => CurrentContent, ref currentContent, value );
    }
    DoSomethingCommand doSomething;
    /// <summary>
    /// Created on first read and reused after that, so every binding sees the same command
    /// instance.
    /// </summary>
    public DoSomethingCommand DoSomething => doSomething ?? (doSomething = new DoSomethingCommand(DoSomethingExecute));

    void DoSomethingExecute( object parameter )
    {
        _ = (string)parameter == "";
    }
}
