/*
 * Command event subclass that adds no members, so only its type tells it apart.
 */
using BRIREVAN.Commands;

namespace BRIREVAN.Events.UI
{
	public class ModalWaitCancelCommandEvent : CommandEvent
	{
	}
}
