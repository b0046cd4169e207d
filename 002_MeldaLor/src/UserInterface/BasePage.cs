/*
 * Base for the application's WPF pages. It supplies shared highlight brushes for changed, errored
 * and unchanged fields, and a GUI_HANDLER delegate through which reply messages reach the page.
 * Derived pages override RetrievePageInfo, UpdateGui and ResetPage. PageBusy reports whether the
 * shared request handler is still processing.
 */
using System.Windows.Controls;
using System.Windows.Media;
using MeldaLor.RequestController;
using System.Windows;
using MeldaLor.GalreraMessagesProvider;

namespace MeldaLor.UserInterface
{
    public class BasePage : Page
    {
        protected bool m_pageChanged;
		protected LinearGradientBrush m_changedBrush;
		protected Brush m_errorBrush;
		protected Brush m_originalBrush;
		public GUI_HANDLER m_guiHandler;
        public string firmwareVersionRemote { get; set; }

        public BasePage()
        {
			// A vertical gradient, top to bottom, used to mark fields the user has changed.
			m_changedBrush = new LinearGradientBrush();
			m_changedBrush.StartPoint = new Point(0,0);
			m_changedBrush.EndPoint = new Point(0,1);
			m_changedBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 242, 218, 189), 0.0));
			m_changedBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 207, 140), 0.0967741935483871));
			m_changedBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 253, 196, 127), 0.25806451612903225));
			m_changedBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 249, 176, 74), 0.3870967741935484));
			m_changedBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 221, 123), 0.967741935483871));
			m_changedBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 243, 222, 148), 1));
            
            m_errorBrush = Brushes.Salmon;
            m_originalBrush = Brushes.White;

            // A delegate built from a virtual method binds to the most-derived override, so a
            // subclass's UpdateGui is called even without SetGuiHandler.
            m_guiHandler = UpdateGui;
        }

        public GUI_HANDLER GetGuiHandler() 
        {
            return m_guiHandler;
        }

        public void SetGuiHandler(GUI_HANDLER a_handler)
        {
            m_guiHandler = a_handler;
        }

        public virtual void RetrievePageInfo() { }

        public virtual void UpdateGui(GALRERA_Message a_message) { }

        public virtual void ResetPage() { }

        public virtual bool PageBusy()
        {
            // The page counts as busy while the handler's PROCESSING is non-null.
            return !(Request_Response_Handler.INSTANCE.PROCESSING == null);
        }
    }
}
