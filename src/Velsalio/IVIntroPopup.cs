/*
 * An empty popup type whose behaviour comes entirely from IVBasePopup.
 */
namespace VELSALIO
{
  public class IVIntroPopup : IVBasePopup
  {
  }
}
