using SolmeTix.ConstantNotifications.Core;

namespace SolmeTix.ConstantNotifications.iOS
{
    public class ConstantNotificationsModule : Module
    {
        public override void RegisterServices(ICompositionBatch batch)
        {
            // Core builds the service once, so every resolve shares its pending notices.
            batch.Register<IConstantNotificationsService>(() => new ConstantNotificationsService());
        }
    }
}
