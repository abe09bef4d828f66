<?xml version="1.0" encoding="utf-8"?>
<!-- Вторая трансформация протокола: подготовленная таблица report в HTML -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" />
  <xsl:template match="/report">
    <table border="1" cellspacing="0" cellpadding="2">
      <tr><xsl:for-each select="column"><th><xsl:value-of select="." /></th></xsl:for-each></tr>
      <xsl:for-each select="line">
        <tr><xsl:for-each select="cell"><td><xsl:value-of select="." /></td></xsl:for-each></tr>
      </xsl:for-each>
    </table>
  </xsl:template>
</xsl:stylesheet>
