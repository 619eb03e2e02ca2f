namespace Lorsalia.Utilities.Generic
{
    public delegate TResult Func_Net2<T, TResult>(T arg);
    public delegate TResult Func_Net2<T1, T2, TResult>(T1 arg1, T2 arg2);
}
