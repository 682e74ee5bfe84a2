namespace PAD.DataAccessors
{
    // The thread-start delegates of DelegateContainer.cs, which RunThread takes; built here until DelegateContainer.cs
    // (whose IUpdateStatus needs the loss explorer) joins the build.
    public delegate void ParameterizedThreadStart<T>(T value);
    public delegate void ParameterizedThreadStart<T1, T2>(T1 param1, T2 param2);
    public delegate void ParameterizedThreadStart<T1, T2, T3>(T1 param1, T2 param2, T3 param3);
}
