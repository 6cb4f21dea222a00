/*
 * Adds a MaxDecimalFragments count to the text box, kept only as a plain field here. All editing,
 * formatting and native wiring come unchanged from VTextBox.
 */
namespace Synotec.Mobile.UI
{
  using System.Runtime.CompilerServices;
  using Synotec.Win;
  using Synotec.Win.UI.Controls;

  public class VNumericTextBox : VTextBox
  {
    private int MaxDecimalFragments_;
    public int MaxDecimalFragments
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.MaxDecimalFragments_;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        this.MaxDecimalFragments_ = value;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public VNumericTextBox()
    {
    }

  }

}
