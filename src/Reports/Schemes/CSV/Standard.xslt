<?xml version="1.0" encoding="utf-8"?>
<!-- CSV report of the report XML: the case information as "field","value" lines, then for each
     table a line with its title, its column titles and its rows, values in double quotes
     (inner quotes doubled), separated by commas. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance">
  <xsl:output method="text" encoding="utf-8"/>

  <xsl:variable name="nl" select="'&#13;&#10;'"/>

  <xsl:template match="/Node">
    <xsl:for-each select="CaseInfos/GridValue/Rows/Row">
      <xsl:call-template name="quote"><xsl:with-param name="text" select="Values/Value[1]/Title"/></xsl:call-template>
      <xsl:text>,</xsl:text>
      <xsl:call-template name="quote"><xsl:with-param name="text" select="Values/Value[2]/Title"/></xsl:call-template>
      <xsl:value-of select="$nl"/>
    </xsl:for-each>
    <xsl:for-each select="//Node[@xsi:type = 'GridValue']">
      <xsl:value-of select="$nl"/>
      <xsl:call-template name="quote"><xsl:with-param name="text" select="Title"/></xsl:call-template>
      <xsl:value-of select="$nl"/>
      <xsl:for-each select="Columns/Column">
        <xsl:call-template name="quote"><xsl:with-param name="text" select="Title"/></xsl:call-template>
        <xsl:if test="position() != last()">,</xsl:if>
      </xsl:for-each>
      <xsl:value-of select="$nl"/>
      <xsl:for-each select="Rows/Row">
        <xsl:for-each select="Values/Value">
          <xsl:call-template name="quote"><xsl:with-param name="text" select="Title"/></xsl:call-template>
          <xsl:if test="position() != last()">,</xsl:if>
        </xsl:for-each>
        <xsl:value-of select="$nl"/>
      </xsl:for-each>
    </xsl:for-each>
  </xsl:template>

  <xsl:template name="quote">
    <xsl:param name="text"/>
    <xsl:text>"</xsl:text>
    <xsl:call-template name="double">
      <xsl:with-param name="text" select="string($text)"/>
    </xsl:call-template>
    <xsl:text>"</xsl:text>
  </xsl:template>

  <xsl:template name="double">
    <xsl:param name="text"/>
    <xsl:choose>
      <xsl:when test="contains($text, '&quot;')">
        <xsl:value-of select="substring-before($text, '&quot;')"/>
        <xsl:text>""</xsl:text>
        <xsl:call-template name="double">
          <xsl:with-param name="text" select="substring-after($text, '&quot;')"/>
        </xsl:call-template>
      </xsl:when>
      <xsl:otherwise><xsl:value-of select="$text"/></xsl:otherwise>
    </xsl:choose>
  </xsl:template>
</xsl:stylesheet>
