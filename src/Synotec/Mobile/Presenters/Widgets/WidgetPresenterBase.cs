/*
 * Base for presenters of a widget inside a page. The constructor stores the widget's model and its
 * parent page presenter. Initialise calls InitialiseView, which each subclass supplies. Release
 * does nothing unless a subclass overrides it.
 */
using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters.Widgets
{
    public abstract class WidgetPresenterBase<M, V, P> : IWidgetPresenter
        where M : class, new()
        where V : VLayout
        where P : class, IPagePresenter
    {
        public WidgetPresenterBase(M model, P parent)
        {
            Model = model;
            Parent = parent;
        }

        public virtual void Initialise()
        {
            InitialiseView();
        }

        protected abstract void InitialiseView();
        public M Model { get; protected set; }
        public P Parent { get; protected set; }
        public V VView { get; protected set; }

        public virtual void Release() { }

    }
}
