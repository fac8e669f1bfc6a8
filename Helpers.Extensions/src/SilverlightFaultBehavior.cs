/*
 * A WCF endpoint behavior that can also be used as a configuration element and installs a dispatch
 * message inspector on the service side. The inspector sets the HTTP status of every fault reply
 * to 200 OK so the client can read the fault body. The client-side, binding-parameter and
 * validation hooks do nothing.
 */
using System;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace Helpers.Extensions
{
    public class SilverlightFaultBehavior : BehaviorExtensionElement, IEndpointBehavior
    {
        #region IEndpointBehavior Members

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        /// <summary>
        /// A null dispatcher is skipped; otherwise a new inspector is added for each endpoint the
        /// behavior is applied to.
        /// </summary>
        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            if (endpointDispatcher != null)
            {
                var inspector = new SilverlightFaultMessageInspector();
                endpointDispatcher.DispatchRuntime.MessageInspectors.Add(inspector);
            }

            return;
        }

        public void Validate(ServiceEndpoint endpoint)
        {
            return;
        }

        #endregion

        /// <summary>
        /// BehaviorType and CreateBehavior let the configuration system map the element to this
        /// type and build a new instance from it.
        /// </summary>
        public override Type BehaviorType
        {
            get
            {
                return typeof(SilverlightFaultBehavior);
            }
        }

        protected override object CreateBehavior()
        {
            return new SilverlightFaultBehavior();
        }

        private class SilverlightFaultMessageInspector : IDispatchMessageInspector
        {
            public void BeforeSendReply(ref Message reply, object correlationState)
            {
                // Only fault replies are changed; the new property replaces any HTTP response
                // property already on the message, so its earlier status and headers are dropped.
                if ((reply != null) && (reply.IsFault))
                {
                    HttpResponseMessageProperty responseProp = new HttpResponseMessageProperty();
                    responseProp.StatusCode = HttpStatusCode.OK;
                    reply.Properties[HttpResponseMessageProperty.Name] = responseProp;
                }
            }

            public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
            {
                // Not used
                return null;
            }
        }
    }
}
