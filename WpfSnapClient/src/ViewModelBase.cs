/*
 * Empty view-model base that adds nothing to the inherited change-notification base.
 */
namespace WpfSnapClient {
      public class ViewModelBase : MisaDex.Mvvm.NotifyPropertyChangedBase {
    }
}
