/*
 * Declares the game's main command class, adding nothing to Shared.MainCommand.
 */
namespace Logic
{
    class MainCmd : Shared.MainCommand
    {
    }
}
