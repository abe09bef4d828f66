// Stand-in for Allabex.Loggers, which can't be had here: the shared logger that the client's
// ClientLogger hands its log4net log to.
using log4net;

namespace Allabex.Loggers
{
    public class Logger
    {
        private static readonly Logger m_current = new Logger();

        public static Logger Current
        {
            get { return m_current; }
        }

        public ILog Log { get; set; }
    }
}
