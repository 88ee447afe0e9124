/*
 * Named kinds of data, from text and numbers to images and bytes.
 */
namespace Moneylender2;

public enum MLP2BaseDataTypes
{
    NotInitialized,
    TextDataType,
    DoubleDataType,
    LongDataType,
    IntegerDataType,
    DateTimeDataType,
    BooleanType,
    ImageType,
    ByteType,
    GrayscaleImageType
}
