using System.Windows.Forms;

namespace CPS_NoneDisplay
{
    public class FormRadioInformation : Form
    {
        //机型选择：0 MYT-390, 1 MYT-369, 2 MYT-390S
        public static int myt390s = 0;
    }
}
