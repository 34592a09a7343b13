<?xml version="1.0" encoding="utf-8"?>
<!-- The Excel workbook is written by ExcelReport from the case itself; this stylesheet is only
     what lists the XLS report type among the schemes and is not applied. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:template match="/"><xsl:copy-of select="."/></xsl:template>
</xsl:stylesheet>
