/// <summary>
/// A list of callbacks that panels join (AppendCalls) and leave (RemoveCalls); ExecuteCalls runs each
/// with the arguments given.
/// </summary>
public class UserDelegate
{
    public delegate void OnCallBack(params object[] args);

    private OnCallBack mCalls;

    public void AppendCalls(OnCallBack call)
    {
        mCalls += call;
    }

    public void RemoveCalls(OnCallBack call)
    {
        mCalls -= call;
    }

    public void ExecuteCalls(params object[] args)
    {
        if (null != mCalls)
        {
            mCalls(args);
        }
    }
}
