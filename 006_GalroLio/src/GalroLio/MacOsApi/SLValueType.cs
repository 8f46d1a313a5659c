/*
 * Value type tags numbered explicitly from 0 to 7, where 0 means no type was set.
 */
namespace GalroLio.MacOsApi
{
    public enum SLValueType : int
    {
        TypeNotDefined = 0, TypeString = 1, TypeArray = 2, TypeData = 3, TypeDate = 4, TypeBool = 5, TypeReal = 6, TypeInteger = 7
    }
}
