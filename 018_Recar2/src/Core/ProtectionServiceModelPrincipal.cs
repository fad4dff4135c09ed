/*
 * Adapts the protection service to the model permission check. A model is allowed only when the
 * service verifies a signature, built from the kind "Model" and the model Id, as Allow.
 */
#region Using Directives

using JetBrains.Annotations;

using Dalledor;
using Verify = Dalledor.Verify;

using Recar2.Models;
using Recar2.Protection;


#endregion

namespace Recar2.Core
{
    internal sealed class ProtectionServiceModelPrincipal : IModelPrincipal
    {
        private readonly IProtectionService _protectionService;

        public ProtectionServiceModelPrincipal([NotNull] IProtectionService protectionService)
        {
            Verify.Argument.IsNotNull(protectionService, nameof(protectionService));

            _protectionService = protectionService;
        }

        public bool HasPermissionFor(ModelDescription modelDescription)
        {
            Verify.Argument.IsNotNull(modelDescription, nameof(modelDescription));

            var signature = new Signature("Model", modelDescription.Id);

            // Any verification result other than Allow counts as no permission.
            return _protectionService.VerifySignature(signature) == SignaturePermission.Allow;
        }
    }
}
