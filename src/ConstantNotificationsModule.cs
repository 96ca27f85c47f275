using SolmeTix.ConstantNotifications.Core;

namespace SolmeTix.ConstantNotifications.iOS
{
    public class ConstantNotificationsModule : Module
    {
        public override void RegisterServices(ICompositionBatch batch)
        {
            // A new service is built on each resolve, so pending notices are not shared between
            // separately resolved instances.
            batch.Register<IConstantNotificationsService>(() => new ConstantNotificationsService());
        }
    }
}
