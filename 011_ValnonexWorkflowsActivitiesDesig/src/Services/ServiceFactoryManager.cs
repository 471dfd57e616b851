/*
 * Lazily resolves the service factory provider that the schema and object service clients call
 * through. It uses the service locator's registration when available, and otherwise a
 * ServiceFactoryProvider built on a new ServiceCredentialsProvider. The result is kept after the
 * first access.
 */
using CommonServiceLocator;
using Valnonex.Services.Client;


namespace Valnonex.Workflows.Activities.Design.Services
{
   public static class ServiceFactoryManager
   {
         private static IServiceFactoryProvider _instance;

         public static IServiceFactoryProvider Instance
         {
            get
            {
                  if (_instance == null)
                  {
                     // Exceptions from the locator, for example when none is set up, are ignored
                     // so that the fallback below applies.
                     try
                     {
                        _instance = ServiceLocator.Current.GetInstance<IServiceFactoryProvider>();
                     }
                     catch
                     {   
                     }

                     if (_instance == null)
                     {
                        _instance = new ServiceFactoryProvider(new ServiceCredentialsProvider());
                     }
                  }

                  return _instance;
            }
         }
   }
}
