/*
 * An empty attribute with no usage limits that tags code elements without carrying any data.
 */
using System;

public class EntityMarkerAttribute : Attribute
{
}
