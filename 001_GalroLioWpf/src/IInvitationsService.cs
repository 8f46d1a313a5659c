/*
 * Exposes an InvitationsService instance from the object that implements it.
 */
using System.Windows;
using GalroLio.Wpf.ViewModel;

namespace GalroLio.Wpf
{
    [System.Reflection.Obfuscation]
    public interface IInvitationsService
    {
        InvitationsService InvitationsService { get; }
    }
}
