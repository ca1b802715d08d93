namespace Solvenex
{
    /*观察者*/
    /// <summary>
    /// A listener that a Subject calls with every event it sends (Subject.notify); the listener
    /// tells the events apart by ObEvent.type.
    /// </summary>
    public interface Observer
    {
        void onNotify(ObEvent obEvent);
    }
}
