/*
 * The UI namespace that GameManager and IAPManager import; nothing from it is used.
 */
namespace UI
{
}
