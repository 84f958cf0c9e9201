/*
 * Layout of an unsigned width and height pair named cx and cy.
 */
namespace GamingAssistantLib
{
    internal struct DISPLAYCONFIG_2DREGION
    {
        private uint cx;
        private uint cy;
    }
}
