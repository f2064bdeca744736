/*
 * A message with no fields of its own whose operation id is the shared GENERIC identifier.
 * BinHeader returns a new one from its GenericMessage property.
 */
using GalviNia.utility;
using GalviNia.message.id;

namespace GalviNia.message.bin
{
    public class BinGenericMessage : BinMessage
	{

        public override int? OperationID
        {
            get
            {
                return Message<BinHeader, BinMessage>.GENERIC;
            }
        }

        public override void blow()
        {
            ClassUtility.blow(this);
        }
    }
}
