<?xml version="1.0" encoding="utf-8"?>
<!-- Первая трансформация протокола: описание колонок (Description, колонки XMLColumn и caption) и данные (Data)
     в таблицу report: заголовки колонок и строки с ячейками в порядке описания -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" encoding="utf-8" omit-xml-declaration="yes" />
  <xsl:template match="/root">
    <report>
      <xsl:variable name="columns" select="Description/row" />
      <xsl:for-each select="$columns">
        <column>
          <xsl:choose>
            <xsl:when test="caption"><xsl:value-of select="caption" /></xsl:when>
            <xsl:otherwise><xsl:value-of select="XMLColumn" /></xsl:otherwise>
          </xsl:choose>
        </column>
      </xsl:for-each>
      <xsl:for-each select="Data/row">
        <xsl:variable name="data" select="." />
        <line>
          <xsl:for-each select="$columns">
            <xsl:variable name="name" select="string(XMLColumn)" />
            <cell><xsl:value-of select="$data/*[local-name() = $name]" /></cell>
          </xsl:for-each>
        </line>
      </xsl:for-each>
    </report>
  </xsl:template>
</xsl:stylesheet>
