<?xml version="1.0" encoding="utf-8"?>
<!-- Реестр документов: каждый элемент с атрибутами (строка web_eod_save_sample_2_repxml) - строка таблицы,
     атрибуты первого элемента - заголовки колонок -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" />
  <xsl:template match="/">
    <html>
      <body>
        <h3>Реестр документов</h3>
        <table border="1" cellspacing="0" cellpadding="2">
          <tr><xsl:for-each select="(//*[@*])[1]/@*"><th><xsl:value-of select="name()" /></th></xsl:for-each></tr>
          <xsl:for-each select="//*[@*]">
            <tr><xsl:for-each select="@*"><td><xsl:value-of select="." /></td></xsl:for-each></tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
