/*
 * A panel without controls; Initialize only sets its widget type.
 */
namespace Diva.Interface
{
    public class ProfilerPanelInstance : AnnotationPanel
    {
        public override void Initialize()
        {
            _widget_type = WidgetType.Profiler;
        }
    }
}
