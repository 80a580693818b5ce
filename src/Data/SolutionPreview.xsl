<?xml version="1.0" encoding="utf-8"?>
<!-- Solution preview: the SOLUTION row (title, text, then every other filled column), as written by
     Administration.GetPreviewReport. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes" encoding="utf-8"/>

  <xsl:template match="/preview">
    <html>
      <head>
        <title>Solution <xsl:value-of select="@id"/></title>
      </head>
      <body>
        <h1>
          <xsl:choose>
            <xsl:when test="record/field[@name='TITLE']"><xsl:value-of select="record/field[@name='TITLE']"/></xsl:when>
            <xsl:otherwise>Solution <xsl:value-of select="@id"/></xsl:otherwise>
          </xsl:choose>
        </h1>
        <div class="solution"><xsl:value-of select="record/field[@name='SOLUTIONTEXT']"/></div>
        <table class="fields">
          <xsl:for-each select="record/field[@name != 'TITLE' and @name != 'SOLUTIONTEXT' and @name != 'LOCKEDBY']">
            <tr>
              <th align="left"><xsl:value-of select="@name"/></th>
              <td><xsl:value-of select="."/></td>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
