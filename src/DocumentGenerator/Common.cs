/*
 * Enums for the two output formats and the two heading depths.
 */
namespace DocumentGenerator.Common;

public enum DocumentType { OpenXML, ODF }

public enum HeadingLevel { One = 1, Two }
