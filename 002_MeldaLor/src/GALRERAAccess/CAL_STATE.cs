/*
 * Abstract base for the states of a state machine that holds a CAL and a communication driver,
 * plus received-data and response buffers and an answer flag. Every hook here is a no-op, and Send
 * just returns true, so a derived state only overrides the events it handles.
 */
using System.Management;
using System.Threading;

namespace MeldaLor.GALRERAAccess
{
  public abstract class CAL_STATE
  {
    protected CAL m_cal;
    protected ICommunicationDriver m_driver;
    protected bool m_answerOnCommand;
    protected string m_receivedData = "";
    protected string m_responseData = "";

    protected CAL_STATE(CAL a_cal, ICommunicationDriver a_driver)
    {
      m_cal = a_cal;
      m_driver = a_driver;
      m_receivedData = "";
      m_responseData = "";
      m_answerOnCommand = false;
    }

    /// <summary>
    /// Puts both buffers and the flag back to the same values the constructor sets.
    /// </summary>
    public virtual void ClearReceiveAndResponseData()
    {
      m_receivedData = "";
      m_responseData = "";
      m_answerOnCommand = false;
    }

    public virtual bool Send(string a_data)
    {
      return true;
    }

    public virtual void Timeout()
    {
    }

    public virtual void Receive(string a_data, bool a_validData, bool a_result)
    {
    }

    public virtual void GalreraDisconnected(object sender, EventArrivedEventArgs e)
    {
    }

    public virtual void ConnectionLost(int a_errorCode)
    {
    }

    public virtual void ProcessReceiveData(string a_data)
    {
    }

    /// <summary>
    /// The delegate is bound to this instance's virtual ConnectionLost, so it calls a derived
    /// state's override.
    /// </summary>
    public virtual ForceCloseHandler GetCloseHandler()
    {
      return new ForceCloseHandler(ConnectionLost);
    }

    public virtual ReceiveHandler GetReceiveHandler()
    {
      return new ReceiveHandler(Receive);
    }

    public virtual void ResetStateMachine()
    {
    }

    /// <summary>
    /// Gives the runtime class name, so a derived state reports its own name rather than CAL_STATE.
    /// </summary>
    public string Status()
    {
      return (this.GetType().Name);
    }

  }
}
