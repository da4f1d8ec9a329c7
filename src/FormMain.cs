using System.Windows.Forms;

namespace CPS_NoneDisplay
{
    public class FormMain : Form
    {
    }
}
