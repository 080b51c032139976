/*
 * Builds a T, which needs a parameterless constructor, from connection properties.
 */
namespace PrivaVex.BusinessLogic.Services
{
    interface IBuilderFactory<T> where T : new()
    {
        T CreateBuilder(ConnectionProperties connectionProperties);
    }
}
