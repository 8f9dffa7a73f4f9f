using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    // Mono no entrega al serializador los [ServiceKnownType] de una operación síncrona:
    // sin esto, un object[] enviado donde el contrato declara object no se serializa.
    internal class TiposConocidos : DataContractSerializerOperationBehavior
    {
        private readonly OperationDescription operacion;

        /// <summary>
        /// Keeps the operation so its known types can be read each time a serializer is created.
        /// </summary>
        private TiposConocidos(OperationDescription operacion) : base(operacion) { this.operacion = operacion; }

        public static void Aplicar(ServiceEndpoint endpoint)
        {
            foreach (OperationDescription operacion in endpoint.Contract.Operations)
            {
                // Removes the default behavior first, so only this serializer behavior remains on
                // the operation.
                operacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operacion.Behaviors.Add(new TiposConocidos(operacion));
            }
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            // The known types passed in are extended with the ones declared on the operation
            // itself.
            return new DataContractSerializer(type, name, ns, knownTypes.Concat(operacion.KnownTypes));
        }
    }
}
